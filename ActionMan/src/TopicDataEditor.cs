/*
 * Two helpers sit on a shared DataManager. TopicDataEditor lists the topics in one or more
 * directions, keeps those that pass name or type filters, and wraps each with its data in a
 * TopicDataAdapter. TopicDataEditorGenerator turns one topic's data into text lines for
 * dictionaries, memories, preprocessors, rules and TM options. Each line is built from lookups
 * through the same manager. The generator's StringBuilder is cleared and refilled on each
 * GenerateData call, and the sections are always written in that fixed order.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using CSharpTest.Net.Serialization;

using Soldevio;
using Soldevio.Data;
using Soldevio.Dbs.AppDb;
using Soldevio.Dbs.Core;
using Soldevio.Dbs.KernelDb;
using Soldevio.Translation;
using Soldevio.Types;

namespace ActionMan
{
    internal class TopicDataEditor
    {
        #region Fields
        private DataManager _man;
        #endregion

        public TopicDataEditor(string cs)
        {
            // Builds its own DataManager from cs, acting as the built-in system principal.
            _man = new DataManager(BuildinPrincipals.SystemId, cs);
        }
        public TopicDataEditor(DataManager man)
        {
            _man = man;
        }

        public TopicDataAdapter GetTopicDataAdapter(string prefix, string name)
        {
            // Single throws unless exactly one topic matches, so a name filter that matches
            // several topics in the direction fails here.
            return GetTopicDataAdapters(new[] { prefix }, new[] { name }).Single();
        }
        public TopicDataAdapter GetTopicDataAdapter(int dirId, string name)
        {
            return GetTopicDataAdapters(new[] { dirId }, new[] { name }).Single();
        }
        public TopicDataAdapter GetTopicDataAdapter(int dirId, Guid guid)
        {
            // First throws if the direction holds no topic with this guid.
            var topicInfo = _man.GetTopicsInfo(dirId, new[] { guid }).First();
            
            return new TopicDataAdapter(_man, topicInfo, _man.GetTopicData(dirId, topicInfo.Guid));
        }
        public IEnumerable<TopicDataAdapter> GetTopicDataAdapters(string[] prefixes = null, string[] names = null)
        {
            // A null or empty prefix list means every direction returned for the current user.
            // Otherwise each prefix is converted to a direction id.
            var dirIds = 
                prefixes == null || prefixes.Length == 0 ?
                    _man.GetDirectionsForUser().Select(x => x.Id).ToArray() : prefixes.Select(x => x.PrefixToDirId()).ToArray();

            return GetTopicDataAdapters(dirIds, names);
        }
        /// <summary>
        /// This is an iterator, so nothing runs, not even the default direction lookup, until the
        /// result is enumerated. Each yielded adapter loads its topic data separately.
        /// </summary>
        public IEnumerable<TopicDataAdapter> GetTopicDataAdapters(int[] dirIds = null, string[] names = null)
        {
            if (dirIds == null || dirIds.Length == 0)
                dirIds = _man.GetDirectionsForUser().Select(x => x.Id).ToArray();

            foreach (var dirId in dirIds)
            {
                foreach (var topicInfo in _man.InnerGetTopicsForUser(dirId))
                {
                    if (names == null || names.Length == 0 || MatchesAnyFilter(names, topicInfo))
                        yield return new TopicDataAdapter(_man, topicInfo, _man.GetTopicData(dirId, topicInfo.Guid));
                }
            }
        }

        /// <summary>
        /// A filter of the form "key %eq% value" matches only when key is exactly "type" and value
        /// parses, ignoring case, to the topic's TopicType. For example, "type %eq% x" gives key
        /// "type" and value "x". Enum.Parse throws on an unknown value. Any other key never
        /// matches, and the filter is not compared with the name. A plain filter matches the topic
        /// name, ignoring case.
        /// </summary>
        private static bool MatchesAnyFilter(string[] filters, TopicInfo ti)
        {
            Match m;
            foreach (var f in filters)
            {
                if ((m = eqOperator.Match(f)).Success)
                {
                    if (m.Groups[1].Value == "type" && (TopicType)Enum.Parse(typeof(TopicType), m.Groups[2].Value, true) == ti.Type)
                        return true;
                }
                else if (String.Compare(f, ti.Name, true) == 0)
                    return true;
            }
            return false;
        }
        #region Private readonly
        /// <summary>
        /// The lazy first group stops at the earliest %eq%, and \s* absorbs the surrounding spaces,
        /// so neither group keeps them.
        /// </summary>
        private static Regex eqOperator = new Regex(@"(.+?)\s*%eq%\s*(.+)", RegexOptions.Compiled);        
        #endregion
    }

    public class TopicDataEditorGenerator
    {
        #region Static
        /// <summary>
        /// The preprocessor with this guid is the only one whose options are written out.
        /// </summary>
        private static readonly Guid StandardPrepGuid = new Guid("718F4D3A-1EB9-4109-8752-EBDD7A659E87");
        private static readonly Guid SmilePrepGuid = new Guid("991B25FC-1FB5-4D03-833F-F3ECCEA185F5");
        #endregion

        #region Fields
        private DataManager _man;

        private TopicInfo _topicInfo;
        private TopicData _topicData;

        private StringBuilder _generatorSb = new StringBuilder();
        
        #endregion

        #region C-tor
        public TopicDataEditorGenerator(DataManager man, TopicInfo info, TopicData data = null)
        {
            _man = man;

            _topicInfo = info;
            // When no data is passed, it is fetched from the manager using the topic's direction
            // and guid.
            _topicData = data ?? _man.GetTopicData(info.DirId, info.Guid);
        }
        #endregion

        #region Generator functions
        public string GenerateData()
        {
            // Clearing first keeps repeated calls from piling up output.
            _generatorSb.Clear();

            WriteDicts();
            WriteMems();
            WritePreproc();
            WriteRules();
            WriteTmOptions();

            return _generatorSb.ToString();
        }

        private void WriteDicts()
        {
            // Each dictionary id is looked up on its own in the topic's direction, and names are
            // written in stored order.
            var dicts = _topicData.Dictionaries
                .Select(x => _man.InnerGetDictionariesInfo(_topicInfo.DirId, new[] { x }).SingleOrDefault()).ToArray();

            if (dicts.Length != 0)
            {
                _generatorSb.Append("dicts: ");
                _generatorSb.Append(string.Join(", ", dicts.Select(x => x.Name).ToArray()));
                _generatorSb.AppendLine(";");
            }
        }

        private void WriteMems()
        {
            // Memories are resolved the same way as dictionaries, one id per lookup.
            var mems = _topicData.Memories
                .Select(x => _man.InnerGetMemoriesInfo(_topicInfo.DirId, new[] { x }).SingleOrDefault()).ToArray();

            if (mems.Length != 0)
            {
                _generatorSb.Append("memories: ");
                _generatorSb.Append(string.Join(", ", mems.Select(x => x.Name).ToArray()));
                _generatorSb.AppendLine(";");
            }
        }

        /// <summary>
        /// Writes one line such as "preproc: A (du), B;". The standard preprocessor's name is
        /// followed by a letter for each disabled option, with no separator between letters. Here
        /// Dates and Url are off.
        /// </summary>
        private void WritePreproc()
        {
            var preprocs = _topicData.Preprocessors;

            if (preprocs.Length != 0)
            {
                _generatorSb.Append("preproc: ");

                for (var i = 0; i < preprocs.Length; ++i)
                {
                    var preprocInfo = _man.SoldevioDataProvider.GetPreprocessorsByIds(new[] { preprocs[i].Id }).Single();
                    
                    _generatorSb.Append(preprocInfo.Name);

					// standard preproc - get options
					if (preprocInfo.Guid == StandardPrepGuid)
					{
						var opt = new PreprocOptions(preprocs.Single(x => x.Id == preprocInfo.Guid).Data);

						var opts = new List<string>(7);

						if (!opt.Constructions)
							opts.Add("c");
						if (!opt.Dates)
							opts.Add("d");
						if (!opt.Email)
							opts.Add("e");
						if (!opt.Files)
							opts.Add("f");
						if (!opt.Para)
							opts.Add("p");
						if (!opt.Time)
							opts.Add("t");
						if (!opt.Url)
							opts.Add("u");

                        // When every option is enabled, no parentheses are written at all.
                        if (opts.Count > 0)
                        {
                            _generatorSb.Append(' ');
                            _generatorSb.Append('(');
                            _generatorSb.Append(String.Join("", opts));
                            _generatorSb.Append(')');
                        }
					}

                    // The separator goes only between entries, never after the last.
                    if (i < preprocs.Length - 1)
                        _generatorSb.Append(", ");
                }

                _generatorSb.AppendLine(";");
            }
        }

        private void WriteRules()
        {
            // Each rule is rendered as RuleId(ValueId). For example, rule 3 with value 7 gives
            // "3(7)".
            var rules = _man.GetDiffRules(_topicInfo.DirId, _topicData).Select(r => r.RuleId + "(" + r.ValueId + ")").ToArray();

            if (rules.Length != 0)
            {
                _generatorSb.Append("rules: ");
                _generatorSb.Append(string.Join(", ", rules));
                _generatorSb.AppendLine(";");
            }
        }

        private void WriteTmOptions()
        {
            var tmOpts = new List<string>(4);

            // A missing setting counts as false. The letters c, s, p and d stand for ignoring
            // case, spaces, punctuation and diacritics.
            if (_topicData.Settings.GetValue("TM_IGNORE_CASE", false))
                tmOpts.Add("c");
            if (_topicData.Settings.GetValue("TM_IGNORE_SPACE", false))
                tmOpts.Add("s");
            if (_topicData.Settings.GetValue("TM_IGNORE_PUNCTUATION", false))
                tmOpts.Add("p");
            if (_topicData.Settings.GetValue("TM_IGNORE_DIACRITIC", false))
                tmOpts.Add("d");

            if (tmOpts.Count > 0)
            {
                _generatorSb.Append("tmoptions: ");
                // Unlike the preprocessor letters, these are joined with ", ", so case plus
                // diacritic gives "tmoptions: c, d;".
                _generatorSb.Append(String.Join(", ", tmOpts));
            }
            
            // The semicolon line is appended even when no option is set, so the output always ends
            // with a line ending in ";".
            _generatorSb.AppendLine(";");
        }
        #endregion
    }
}
