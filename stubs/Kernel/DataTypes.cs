// Stand-in for the translation kernel's data records (namespace Soldevio.Data), not the product's kernel.
using System;

namespace Soldevio.Data
{
	public enum DirectionOrigin
	{
		Forward,
		Cross,
		TextTransferSystem
	}

	public enum LicenseState
	{
		NotActivated,
		Active,
		TrialActive,
		Activated,
		OfflineActivated,
		ActivatedLease
	}

	public partial class DirectionInfo
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public DirectionOrigin Origin { get; set; }
	}

	public partial class TopicInfo
	{
		public Guid Guid { get; set; }

		public string Name { get; set; }

		public int DirId { get; set; }
	}
}
