/*
 * Plain data holder with public fields and no behaviour, recording an SKType kind, name, directory
 * number and path, Guid, character-keyed strings, name lists, rules, preprocessor data,
 * properties, text type, domain, path and size.
 */
using System;
using System.Collections.Generic;
using Soldevio.Data;

namespace ActionMan.Utils
{
    public class SKInfo
    {
        public enum SKType
        {
            Topic,
            Dictionary,
            TM
        }

        public SKType Type;
        public string Name;
        public int DirId;
        public string Dir;
        public Guid Id;
        public Dictionary<char, string> Locals;
        public List<string> Dicts;
        public List<string> TMs;
        public List<TransRuleSelectedValue> Rules;
        public List<PreprocessorData> Preprocs;
        public Soldevio.Properties Properties;
        public string TextType;
        public string Domain;
        public string Path;
        public int Size;
    }
}
