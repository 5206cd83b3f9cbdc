/*
 * Plain data holder pairing a name and Guid with raw bytes.
 */
using System;

namespace ActionMan.Utils
{
    public class SKPreprocessorData
    {
        public string Name;
        public byte[] Data;
        public Guid Id;
    }
}
