// Stand-in for the translation editor's SDK (Sdl.LanguagePlatform.TranslationMemory), a host that is not
// rebuilt: search settings and the results a translation provider hands back, called members only.
using System;
using System.Collections.Generic;
using Sdl.Core.Globalization;
using Sdl.LanguagePlatform.Core;

namespace Sdl.LanguagePlatform.TranslationMemory
{
	/// <summary>
	/// Search settings, translation units and scored results are plain holders; ScoringResult keeps
	/// applied penalties in a list that starts empty, and a new TranslationUnit starts with empty
	/// SystemFields.
	/// </summary>
	public enum SearchMode { NormalSearch, ConcordanceSearch, TargetConcordanceSearch }

	public class SearchSettings
	{
		public SearchMode Mode { get; set; }
	}

	public enum TranslationUnitOrigin { Unknown, TM, MachineTranslation }

	public enum PenaltyType { Unknown, MissingFormatting }

	public class Penalty
	{
		public Penalty(PenaltyType type, int malus)
		{
			Type = type;
			Malus = malus;
		}

		public PenaltyType Type { get; private set; }
		public int Malus { get; private set; }
	}

	public class ScoringResult
	{
		public ScoringResult()
		{
			AppliedPenalties = new List<Penalty>();
		}

		public List<Penalty> AppliedPenalties { get; private set; }

		public void ApplyPenalty(Penalty penalty)
		{
			AppliedPenalties.Add(penalty);
		}
	}

	public class PersistentObjectToken
	{
		public PersistentObjectToken(int id, Guid guid)
		{
			Id = id;
			Guid = guid;
		}

		public int Id { get; private set; }
		public Guid Guid { get; private set; }
	}

	public class SystemFields
	{
		public string CreationUser { get; set; }
		public DateTime CreationDate { get; set; }
	}

	public class TranslationUnit
	{
		public TranslationUnit()
		{
			SystemFields = new SystemFields();
		}

		public Segment SourceSegment { get; set; }
		public Segment TargetSegment { get; set; }
		public SystemFields SystemFields { get; private set; }
		public PersistentObjectToken ResourceId { get; set; }
		public TranslationUnitOrigin Origin { get; set; }
		public ConfirmationLevel ConfirmationLevel { get; set; }
	}

	public class SearchResult
	{
		public SearchResult(TranslationUnit translationProposal)
		{
			TranslationProposal = translationProposal;
		}

		public TranslationUnit TranslationProposal { get; private set; }
		public ScoringResult ScoringResult { get; set; }
	}

	public class SearchResults : List<SearchResult>
	{
		public Segment SourceSegment { get; set; }
	}

	public class ImportSettings
	{
	}

	public class ImportResult
	{
	}
}
