/*
 * Turns text with {0} and {1} markers into a LinkLabel whose link is the text between them; if
 * either marker is missing, the label is left untouched.
 */
using System.Text;
using System.Windows.Forms;

namespace ActionMan.Gui
{
    public static class GuiExtensions
    {
        public static void SetText(this LinkLabel label, string text)
        {
            var sb = new StringBuilder();
            int iStart = text.IndexOf("{0}");
            int iEnd = text.IndexOf("{1}");
            if (iStart == -1 || iEnd == -1) return;
            if (iStart > 0)
            {
                sb.Append(text.Substring(0, iStart));
            }
            // For "Visit {0}site{1} now", iStart is 6 and iEnd is 13, so the link is "site" and
            // the label reads "Visit site now". The link starts at 6 and has length 4.
            var link = text.Substring(iStart + 3, iEnd - (iStart + 3));
            sb.Append(link);
            if (iEnd + 3 < text.Length)
            {
                sb.Append(text.Substring(iEnd + 3));
            }

            label.Text = sb.ToString();

            label.Links.Add(iStart, iEnd - (iStart + 3), link);
        }
    }
}
