/*
 * Reads seven preprocessing switches from a byte array into named boolean properties and packs
 * them back into an integer in either bit order. A null array turns every switch on.
 */
using System;
using System.Collections;
using System.Linq;

namespace ActionMan
{
    public class PreprocOptions
    {
        public bool Email { get; private set; }
        public bool Url { get; private set; }      
        public bool Files { get; private set; }   
        public bool Dates { get; private set; }
        public bool Time { get; private set; }
        public bool Constructions { get; private set; } 
        public bool Para { get; private set; }

        //e - Email, u - URL, f - Files and Pathes, d - Dates, t - Time, c - Constructions, p - Para
        int[] preprocOptions = new int[7];

        /// <summary>
        /// Bit 0 of the first byte (its lowest bit) is Email and bit 6 is Para. An empty array
        /// leaves all seven switches off, and any bits past the seventh are ignored.
        /// </summary>
        public PreprocOptions(byte[] data)
        {
            if (data == null)
            {
                //enable all
                this.preprocOptions = Enumerable.Range(0, 7).Select(x => 1).ToArray();
            }
            else
            {
                BitArray bit = new BitArray(data);
                this.preprocOptions = new int[7];
                for (int i = 0; i < Math.Min(bit.Length, 7); i++)
                    this.preprocOptions[i] = bit[i] ? 1 : 0;
            }

            this.Email = preprocOptions[0] == 1;
            this.Url = preprocOptions[1] == 1;
            this.Files = preprocOptions[2] == 1;
            this.Dates = preprocOptions[3] == 1;
            this.Time = preprocOptions[4] == 1;
            this.Constructions = preprocOptions[5] == 1;
            this.Para = preprocOptions[6] == 1;
        }

        public int ToReversedInt32()
        {
            return ConvertToInt(preprocOptions.Reverse().ToArray());
        }

        public int ToInt32()
        {
            return this.ConvertToInt(this.preprocOptions);
        }

        /// <summary>
        /// Treats index 0 as the highest bit. With only Email on, the array is [1,0,0,0,0,0,0] and
        /// the result is 1 &lt;&lt; 6 = 64. ToReversedInt32 puts Email in the lowest bit instead
        /// and returns 1.
        /// </summary>
        private int ConvertToInt(int[] array)
        {
            int result = 0;

            for (int i = 0; i < array.Length; i++)
            {
                if(array[i] == 1)
                    result += 1 << (array.Length - 1 - i);
            }
            return result;
        }
    }
}
