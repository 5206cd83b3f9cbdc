/*
 * Edits a topic's TopicData in memory through chainable methods and writes it back with Commit.
 * Each setter looks up names (dictionaries, memories, domains, text types, models) through the
 * DataManager for the topic's direction, then stores the resulting Guids or settings on the shared
 * _data object. Nothing is saved until Commit passes that object to UpdateTopicData. UpdateData is
 * the text entry point: it splits a script of name:value entries and sends each one to the
 * matching method in script order, so later entries see the changes made by earlier ones. A lookup
 * that finds no match throws, which stops the rest of the script; changes already applied stay on
 * _data.
 */
using Soldevio;
using Soldevio.Data;
using Soldevio.Data.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ActionMan
{
	/// <summary>
	/// Every public setter returns this, so calls can be chained, for example
	/// SetDomain(x).SetTextType(y).Commit().
	/// </summary>
	internal class TopicDataAdapter
	{
		/// <summary>
		/// Ids of the two preprocessor entries these methods manage in _data.Preprocessors. The
		/// standard entry stores seven option flags as one byte, while the smiles entry gets its
		/// data from the DataManager.
		/// </summary>
		readonly static Guid StandardPrepGuid = new Guid("718F4D3A-1EB9-4109-8752-EBDD7A659E87");
		readonly static Guid SmilePrepGuid = new Guid("991B25FC-1FB5-4D03-833F-F3ECCEA185F5");

		private DataManager _man;
		private TopicInfo _info;     
		private TopicData _data;

		public TopicDataAdapter(DataManager man, TopicInfo info, TopicData data)
		{
			_man = man;
			_info = info;
			_data = data;
		}

		public void Commit()
		{
			// Saves the whole TopicData object at once, so every change made since the adapter was
			// built is written together.
			_man.UpdateTopicData(_info.DirId, _info.Guid, _data);            
		}

		public TopicDataAdapter RemoveDictionary(string dict)
		{
			// Single throws when the user has no dictionary with this exact name, or has several,
			// even if the topic does not use that dictionary.
			DictionaryInfo dictionary = _man.GetDictionariesForUser(_info.DirId)
					.Where(x => x.Name == dict)
					.Single();

			if (_data.Dictionaries != null)
			{
				// Except is a set operation, so besides dropping the Guid it also collapses any
				// duplicate Guids left in the list. A null list stays null.
				_data.Dictionaries = _data.Dictionaries.Except(new Guid[] { dictionary.Guid }).ToArray();
			}
			return this;
		}

		public TopicDataAdapter RemoveMemory(string mem)
		{
			// Looks up through GetMemoriesForUser, while SetMemories and AddMemory use
			// InnerGetMemoriesForUser. Single throws on zero or several matches.
			MemoryInfo memory = _man.GetMemoriesForUser(_info.DirId)
					.Where(x => x.Name == mem)
					.Single();
			if (_data.Memories != null)
			{
				_data.Memories = _data.Memories.Except(new Guid[] { memory.Guid }).ToArray();
			}
			return this;
		}

		public TopicDataAdapter SetDictionaries(string[] dicts)
		{
			// A null or empty list sets the field to null rather than to an empty array.
			if (dicts == null || dicts.Length == 0)
			{
				_data.Dictionaries = null;
			}
			else
			{
				// Names keep their given order. Each name queries the user's dictionaries again,
				// and Single throws on a missing or ambiguous name before the assignment, leaving
				// Dictionaries unchanged.
				_data.Dictionaries = dicts
					.Select(x => _man.GetDictionariesForUser(_info.DirId)
						.Single(di => di.Name == x))
					.Select(x => x.Guid)
					.ToArray();
			}
			return this;
		}

		public TopicDataAdapter SetMemories(string[] mems)
		{
			if (mems == null || mems.Length == 0)
			{
				_data.Memories = null;
			}
			else
			{
				// Same pattern as SetDictionaries, but names are looked up through
				// InnerGetMemoriesForUser.
				_data.Memories = mems
					.Select(x => _man.InnerGetMemoriesForUser(_info.DirId)
						.Single(mi => mi.Name == x))
					.Select(x => x.Guid)
					.ToArray();
			}
			return this;
		}       

		public TopicDataAdapter SetDomain(string name)
		{
			// A null or empty name clears the domain; an unknown name throws instead of being
			// ignored.
			if (string.IsNullOrEmpty(name))
			{
				_data.CleartInnerTopic();
			}
			else
			{
				// The first topic whose name matches exactly, with case-sensitive comparison,
				// wins.
				var theme = _man.GetInnerTopics(_info.DirId).FirstOrDefault(x => x.Name == name);

				if (theme == null)
				{
					throw new Exception(string.Format("Invalid domain name \"{0}\"", name));
				}
				_data.SetInnerTopic(theme.Guid);
			}
			return this;
		}

		public TopicDataAdapter SetTextType(string name)
		{
            if (String.IsNullOrEmpty(name))
            {
                _data.ClearTextType();
            }
            else
            {
				// Each text type is cast to UniversalTextTypeInfo during the search, so an entry
				// of another type met before the match throws InvalidCastException.
				var textType = _man.GetTextTypes(_info.DirId).FirstOrDefault(x => ((UniversalTextTypeInfo)x).Name == name);
                if (textType == null)
                {
                    throw new Exception(string.Format("Invalid text type name \"{0}\"", name));
                }
				
				_data.SetTextType(((UniversalTextTypeInfo)textType).Guid);
            }

            return this;
        }

		public TopicDataAdapter AddDictionary(string dict, int index = -1)
		{
            DictionaryInfo dictionary = _man.GetDictionariesForUser(_info.DirId)
                .Where(x => x.Name == dict)
                .Single();

			// Works on a list copy so the array can be rebuilt. A Guid that is already present
			// keeps its position, and index is then ignored.
			List<Guid> dictionaries = new List<Guid>();
			if (_data.Dictionaries != null)
			{
				dictionaries.AddRange(_data.Dictionaries);
			}
			if (!dictionaries.Contains(dictionary.Guid))
			{
				// A non-negative index inserts at that position and must not exceed the current
				// count, or List.Insert throws. The default of -1 appends.
				if (index >= 0)
				{
					dictionaries.Insert(index, dictionary.Guid);
				}
				else
				{
					dictionaries.Add(dictionary.Guid);
				}
			}

			// Always reassigned, so a null list becomes a one-element array.
			_data.Dictionaries = dictionaries.ToArray();

			return this;
		}		

		public TopicDataAdapter AddMemory(string mem, int index = -1)
		{
            MemoryInfo memory = _man.InnerGetMemoriesForUser(_info.DirId)
                .Where(x => x.Name == mem)
                .Single();

			List<Guid> memories = new List<Guid>();
			if (_data.Memories != null)
			{
				memories.AddRange(_data.Memories);
			}

			// Same rules as AddDictionary: a duplicate is skipped, and index applies only to a new
			// entry.
			if (!memories.Contains(memory.Guid))
			{
				if (index >= 0)
				{
					memories.Insert(index, memory.Guid);
				}
				else
				{
					memories.Add(memory.Guid);
				}
			}

			_data.Memories = memories.ToArray();

            return this;
        }
		
		public TopicDataAdapter AddSmilesPreproc()
		{
			// SingleOrDefault throws if two entries already share the smiles id.
			PreprocessorData preprocData = (_data.Preprocessors == null)
				? null
				: _data.Preprocessors.SingleOrDefault(x => x.Id == SmilePrepGuid);

			// An existing smiles entry is left as it is. Only a missing one is created, with data
			// fetched from the manager, and appended after the other entries.
			if (preprocData == null)
			{
				preprocData = new PreprocessorData { Id = SmilePrepGuid, Data = _man.GetPreprocessorData(SmilePrepGuid) };

				List<PreprocessorData> list = new List<PreprocessorData>();
				if (_data.Preprocessors != null)
				{
					list.AddRange(_data.Preprocessors);
				}

				list.Add(preprocData);
				_data.Preprocessors = list.ToArray();
			}
			return this;
		}

		public TopicDataAdapter SetSmtModel(string model, bool postedit)
		{
			// Only a null model keeps Guid.Empty. An empty or unknown name still goes to the
			// lookup, where First throws when nothing matches.
			Guid guid = Guid.Empty;
			if (model != null)
			{
				// Names are compared case-insensitively. Post-edit models come from
				// GetPostEditModels for this direction; plain SMT models come from the global list
				// filtered by DirId.
				guid = postedit
					? _man.GetPostEditModels(_info.DirId).First(x => string.Compare(x.Name, model, true) == 0).Guid
					: _man.GetSmtModels().First(x => string.Compare(x.Name, model, true) == 0 && x.DirId == _info.DirId).Guid;
			}
			// A post-edit model goes to SetSmtModel4SMT only when the direction check for a
			// Forward origin passes. Every other case goes to SetSmtModel.
			if (postedit && _man.GetDirectionInfo(_info.DirId, x => x.Origin == DirectionOrigin.Forward))
			{
				_data.SetSmtModel4SMT(guid);
			}
			else // Direct SMT or NMT support
			{
				_data.SetSmtModel(guid);
			}
			return this;
		}

        public TopicDataAdapter SetNmtModel(string model, bool postedit)
        {
            Guid guid = Guid.Empty;
            // A blank or whitespace name clears the model; a non-blank name that matches nothing
            // makes First throw.
            if (!String.IsNullOrWhiteSpace(model))
            {
                guid = _man.GetNmtModels().First(x => string.Compare(x.Name, model, true) == 0).Guid;
            }
            if (guid == Guid.Empty)
            {
                // Clearing removes only the key for the chosen mode, NmtModelPostEdit or NmtModel,
                // and does nothing when Settings is null.
                if (_data.Settings != null)
                {
                    if (postedit)
                    {
                        _data.Settings.Remove("NmtModelPostEdit");
                    }
                    else
                    {
                        _data.Settings.Remove("NmtModel");
                    }
                }
            }
            else
            {
                // Settings is created first when missing, then the setter for the chosen mode is
                // called.
                if (_data.Settings == null)
                    _data.Settings = new Properties();
                if (postedit)
                {
                    _data.SetNmtModelPostEdit(guid);
                }
                else
                {
                    _data.SetNmtModel(guid);
                }
            }
            return this;
        }

        public TopicDataAdapter RemoveSmilesPreproc()
		{
			// Filters out the smiles entry. Removing the last entry leaves an empty array, not
			// null.
			_data.Preprocessors = _data.Preprocessors == null
				? null
				: _data.Preprocessors.Where(x => !x.Id.Equals(SmilePrepGuid)).ToArray();

			return this;
		}

		public TopicDataAdapter RemoveStandardPreproc()
		{
			_data.Preprocessors = _data.Preprocessors == null
				? null
				: _data.Preprocessors.Where(x => !x.Id.Equals(StandardPrepGuid)).ToArray();

			return this;
		}

		public TopicDataAdapter RemoveAllPreproc()
		{
			// Drops every preprocessor entry, including entries with ids other than the two
			// managed here.
			_data.Preprocessors = null;

			return this;
		}

		public TopicDataAdapter SetAdditionalSettings(string value)
		{
			// Splits on commas without trimming, and matches are exact and case-sensitive. So
			// "translitunknown, longvariants" turns on only TRANSLIT_UNKNOWN, because the second
			// part starts with a space. A null value throws on Split.
			string[] data = value.Split(',');
			if (_data.Settings == null)
				_data.Settings = new Properties();

			// Both flags are reset to false first, so any flag not named in value ends up off.
			_data.Settings.SetValue("TRANSLIT_UNKNOWN", false);
			_data.Settings.SetValue("LONG_VARIANTS", false);

			foreach (string part in data)
			{
				if (part == "translitunknown")
				{
					_data.Settings.SetValue("TRANSLIT_UNKNOWN", true);
				}
				if (part == "longvariants")
				{
					_data.Settings.SetValue("LONG_VARIANTS", true);
				}
			}

			return this;
		}

		public TopicDataAdapter SetSetting(string name, string value)
		{
			if (_data.Settings == null)
				_data.Settings = new Properties();

			bool boolVal;
			// The value is tried as a bool, then as an int, then kept as text. So "true" stores a
			// bool, "12" stores the int 12, and "1" becomes an int rather than a bool.
			if (bool.TryParse(value, out boolVal))
			{
				_data.Settings.SetValue(name, boolVal);
			}
			else
			{
				int intValue;
				if (int.TryParse(value, out intValue))
				{
					_data.Settings.SetValue(name, intValue);
				}
				else
				{
					_data.Settings.SetValue(name, value);
				}
			}

			return this;
		}

		public TopicDataAdapter SetTMOptions(string[] values)
		{
			if (_data.Settings == null)
				_data.Settings = new Properties();

			// All four flags are reset first. Only the first character of each value counts, so
			// "case" and "c" both set TM_IGNORE_CASE, and unknown letters are skipped.
			_data.Settings.SetValue("TM_IGNORE_CASE", false);
			_data.Settings.SetValue("TM_IGNORE_SPACE", false);
			_data.Settings.SetValue("TM_IGNORE_PUNCTUATION", false);
			_data.Settings.SetValue("TM_IGNORE_DIACRITIC", false);

			foreach (string value in values)
			{
				if (string.IsNullOrEmpty(value)) continue;

				switch (value[0])
				{
					case 'c':
						_data.Settings.SetValue("TM_IGNORE_CASE", true);
						break;
					case 's':
						_data.Settings.SetValue("TM_IGNORE_SPACE", true);
						break;
					case 'p':
						_data.Settings.SetValue("TM_IGNORE_PUNCTUATION", true);
						break;
					case 'd':
						_data.Settings.SetValue("TM_IGNORE_DIACRITIC", true);
						break;
				}
			}

			return this;
		}

        /// <summary>
        /// Pulls the letters inside the first word(...) group and returns one string per letter:
        /// "standard(eu)" gives ["e","u"]. Input with no parentheses, or empty input, gives null,
        /// so no option is excluded.
        /// </summary>
        private string[] ParseStandardPreprocOptions(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"\w+\s*\(([a-zA-Z]+)\)");

                var m = re.Match(data);

                if (m.Success)
                {
                    return m.Groups[1].Value.Select(x => new string(new char[] { x })).ToArray();
                }
            }

            return null;
        }

		public TopicDataAdapter AddStandardPreprocDataExcept(string[] data)
		{
            // Every option starts enabled. Each listed letter switches one off, and letters must
            // match exactly in lower case.
            int[] preprocOptions = Enumerable.Range(0, 7).Select(x => 1).ToArray();
            //e - Email, u - URL, f - Files and Pathes, d - Dates, t - Time, c - Constructions, p - Para

            if (data != null && data.Length > 0)
            {
                if (data.Contains("e"))
                    preprocOptions[0] = 0;
                if (data.Contains("u"))
                    preprocOptions[1] = 0;
                if (data.Contains("f"))
                    preprocOptions[2] = 0;
                if (data.Contains("d"))
                    preprocOptions[3] = 0;
                if (data.Contains("t"))
                    preprocOptions[4] = 0;
                if (data.Contains("c"))
                    preprocOptions[5] = 0;
                if (data.Contains("p"))
                    preprocOptions[6] = 0;
            }

            // Finds or appends the standard entry. Unlike the smiles entry, its Data is always
            // rewritten below, so a repeated call replaces the earlier options.
            PreprocessorData preprocData = (_data.Preprocessors == null) 
				? null 
				: _data.Preprocessors.SingleOrDefault(x => x.Id == StandardPrepGuid);

			if (preprocData == null)
			{
				preprocData = new PreprocessorData { Id = StandardPrepGuid };

				List<PreprocessorData> list = new List<PreprocessorData>();
				if (_data.Preprocessors != null)
				{
					list.AddRange(_data.Preprocessors);
				}

				list.Add(preprocData);
				_data.Preprocessors = list.ToArray();
			}

            // Seven flags become seven bits, so the data is (7 - 1) / 8 + 1 = 1 byte, with Email in
            // bit 0, the layout PreprocOptions reads back.
            BitArray bit = new BitArray(preprocOptions.Select(x => x == 1).ToArray());
            // Example: excluding e and u leaves the flags 0,0,1,1,1,1,1, so bits 2 to 6 are set
            // and the byte is 4+8+16+32+64 = 124.
            preprocData.Data = new byte[(bit.Length - 1) / 8 + 1];
            bit.CopyTo(preprocData.Data, 0);
			
			return this;
		}

		public TopicDataAdapter SetRules(TransRuleSelectedValue[] rules)
		{
			// Заменяем на дефолтные значения для данного топика:
			// Если оставить старые, то заменить их на дефунты можно только удаляя топик и создавая его заново.
			_data.Rules = _man.GetTopicDefaultRules(_info.DirId);

			// rules must not be null. Each rule is applied over the fresh defaults through
			// AddRule, so a rule id that is missing from the defaults throws.
			foreach (TransRuleSelectedValue rule in rules)
			{
				AddRule(rule);
			}

			return this;
		}

		public TopicDataAdapter AddRule(TransRuleSelectedValue rule)
		{
			// A null Rules list, or a rule that is not yet listed, falls through to rebuilding the
			// list from the defaults.
			var match = _data.Rules?.FirstOrDefault(x => x.RuleId == rule.RuleId);
			if (match != null)
			{
				//Установка правила
				match.ValueId = rule.ValueId;
				return this;
			}

			//Добавление правила

			// Перезаписываем список правил данного топика со всеми правилами из дефолтных для текущих аргументов,
			// устанавливая значения в "дефолтные для текущих аргументов" изначально,
			// а при добавлении очередного - выставляя значения в "указанные",
			// если очередное добавляемое совпало с существующим в наборе указанных, то выставляем в указанное.
			var oldRules = _data.Rules;
			_data.Rules = _man.GetTopicDefaultRules(_info.DirId);

			if (oldRules != null)
			{
				foreach (var oldRule in oldRules)
				{
					// Old values are copied onto the fresh defaults; First throws if an old rule
					// id no longer exists among the defaults.
					_data.Rules.First(x => x.RuleId == oldRule.RuleId).ValueId = oldRule.ValueId;
				}
			}

			// Throws when the new rule id is not among the defaults.
			_data.Rules.First(x => x.RuleId == rule.RuleId).ValueId = rule.ValueId;

			return this;
		}

		public TopicDataAdapter RemoveRule(string ruleId)
		{
			// Перезаписываем значение правила темы на значение правила из дефолтных для текущих аргументов.
			var defValue = _man.GetTopicDefaultRules(_info.DirId).First(x => x.RuleId == ruleId).ValueId;
			// The default is looked up first, so an unknown ruleId throws even when the topic has
			// no such rule. If the topic lacks the rule, nothing else changes.
			var match = _data.Rules?
				.FirstOrDefault(x => x.RuleId == ruleId);
			if (match != null)
				match.ValueId = defValue;
			return this;
		}

        internal TopicDataAdapter UpdateData(string data)
        {
            // Entries are separated by semicolons or line breaks. For example,
            // "dicts:+A,-B;tmoptions:c,p" adds A, removes B, then sets TM_IGNORE_CASE and
            // TM_IGNORE_PUNCTUATION.
            var parts = data.Split(new char[] { ';', '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string part in parts)
            {
                if (!string.IsNullOrWhiteSpace(part))
                {
                    // An entry without a colon makes p[1] throw IndexOutOfRangeException, and any
                    // text after a second colon is dropped.
                    var p = part.Split(':');
                    // Only the key is lower-cased; values keep their case and are each trimmed.
                    var name = p[0].ToLower().Trim();
                    var val = p[1].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();


                    switch (name)
                    {
                        case "domain":
                            var theme = val.FirstOrDefault();
                            // "=" stands for the topic's own name, so domain:= picks the domain
                            // named like the topic.
                            SetDomain(theme == "=" ? _info.Name : theme);
                            break;
                        case "texttype":
                            SetTextType(val.FirstOrDefault());
                            break;
                        case "dicts":
                        case "dictionaries":
                            // If any value starts with + or -, the list is edited item by item and
                            // unsigned values are skipped. Otherwise the values replace the whole
                            // list, and an empty value clears it.
                            if (val.FirstOrDefault(x => x.StartsWith("+") || x.StartsWith("-")) != null)
                            {
                                for (int i = 0; i < val.Length; i++)
                                {
                                    var curVal = val[i];
                                    if (curVal.StartsWith("+"))
                                    {
                                        AddDictionary(curVal.Substring(1), -1);
                                    }
                                    else if (curVal.StartsWith("-"))
                                    {
                                        RemoveDictionary(curVal.Substring(1));
                                    }
                                }
                            }
                            else
                            {
                                SetDictionaries(val);
                            }
                            break;
                        case "tm":
                        case "memories":
                            if (val.FirstOrDefault(x => x.StartsWith("+") || x.StartsWith("-")) != null)
                            {
                                for (int i = 0; i < val.Length; i++)
                                {
                                    var curVal = val[i];
                                    if (curVal.StartsWith("+"))
                                    {
                                        AddMemory(curVal.Substring(1), -1);
                                    }
                                    else if (curVal.StartsWith("-"))
                                    {
                                        RemoveMemory(curVal.Substring(1));
                                    }
                                }
                            }
                            else
                            {
                                SetMemories(val);
                            }
                            break;
                        case "preproc":
                            if (val.FirstOrDefault(x => x.StartsWith("+") || x.StartsWith("-")) != null)
                            {
                                for (int i = 0; i < val.Length; i++)
                                {
                                    var curVal = val[i];

                                    if (curVal.StartsWith("+"))
                                    {
                                        var preprocName = curVal.Substring(1);
                                        // Matching is by case-insensitive prefix, so +Smiles and
                                        // +standard(eu) both work; other names are ignored.
                                        if (preprocName.StartsWith("smiles", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            AddSmilesPreproc();
                                        }
                                        else if (preprocName.StartsWith("standard", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            // Options are letters inside the parentheses with no
                                            // commas, because the value list was already split on
                                            // commas: write standard(eu), not standard(e,u).
                                            AddStandardPreprocDataExcept(ParseStandardPreprocOptions(preprocName));
                                        }
                                    }
                                    else if (curVal.StartsWith("-"))
                                    {
                                        var preprocName = curVal.Substring(1);
                                        if (preprocName.StartsWith("smiles", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            RemoveSmilesPreproc();
                                        }
                                        else if (preprocName.StartsWith("standard", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            RemoveStandardPreproc();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Replace mode clears every preprocessor first, so preproc: with
                                // no value leaves Preprocessors null.
                                RemoveAllPreproc();

                                for (int i = 0; i < val.Length; i++)
                                {
                                    var curVal = val[i];
                                    if (curVal.StartsWith("smiles", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        AddSmilesPreproc();
                                    }
                                    else if (curVal.StartsWith("standard", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        AddStandardPreprocDataExcept(ParseStandardPreprocOptions(curVal));
                                    }
                                }
                            }
                            break;
                        case "rules":
                            if (val.FirstOrDefault(x => x.StartsWith("+") || x.StartsWith("-")) != null)
                            {
                                for (int i = 0; i < val.Length; i++)
                                {
                                    var curVal = val[i];
                                    if (curVal.StartsWith("+"))
                                    {
                                        TransRuleSelectedValue rule = new TransRuleSelectedValue();
                                        // The +id(value) form must contain a '(' or the [1] index
                                        // throws; the closing parenthesis is trimmed off.
                                        rule.RuleId = curVal.Substring(1).Split(new char[] { '(' })[0];
                                        rule.ValueId = curVal.Substring(1).Split(new char[] { '(' })[1].TrimEnd(new char[] { ')' });

                                        AddRule(rule);
                                    }
                                    else if (curVal.StartsWith("-"))
                                    {
                                        RemoveRule(curVal.Substring(1));
                                    }
                                }
                            }
                            else
                            {
                                // In replace mode, entries that do not split into exactly two
                                // parts on '(' are silently dropped before SetRules.
                                SetRules(val.Where(x => x.Split(new char[] { '(' }).Length == 2).Select(x =>
                                {
                                    TransRuleSelectedValue rule = new TransRuleSelectedValue();
                                    rule.RuleId = x.Split(new char[] { '(' })[0];
                                    rule.ValueId = x.Split(new char[] { '(' })[1].TrimEnd(new char[] { ')' });

                                    return rule;
                                }).ToArray());
                            }
                            break;
                        case "smtmodel4pe":
                            // Model entries receive the raw text after the colon, untrimmed and
                            // not split on commas.
                            SetSmtModel(p[1], true);
                            break;
                        case "smtmodel":
                            SetSmtModel(p[1], false);
                            break;
                        case "nmtmodel":
                            SetNmtModel(p[1], false);
                            break;
                        case "nmtmodel4pe":
                            SetNmtModel(p[1], true);
                            break;
                        case "tmoptions":
                            SetTMOptions(val);
                            break;
                        case "additionalsettings":
                            SetAdditionalSettings(p[1]);
                            break;
                        default:
                            // Unknown keys become plain settings, keeping the key's original case
                            // and the raw, untrimmed value.
                            SetSetting(p[0].Trim(), p[1]);
                            break;
                    }
                }
            }

            return this;
        }
    }
}
