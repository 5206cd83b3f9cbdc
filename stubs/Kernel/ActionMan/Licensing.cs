// Stand-in for the product's translation kernel, not the kernel itself: its licensing. There is no
// licence server here, so the check always fails, no state is ever active and no feature is
// licensed; ProductManager records products but refuses every activation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Soldevio.Data
{
	public class LicenseInfo
	{
		public LicenseState State { get { return LicenseState.NotActivated; } }

		public Dictionary<string, string> Features { get; set; }
	}

	/// <summary>A product and its licence as the product manager holds them.</summary>
	public class ProductInfo
	{
		public string Client { get; set; }

		public long ProdID { get; set; }

		public string ProductName { get; set; }

		public string CodeId { get; set; }

		public string LicenseNumber { get; set; }

		/// <summary>Never active, whatever the records say.</summary>
		public LicenseState State { get { return LicenseState.NotActivated; } set { } }
	}

	/// <summary>The product that a licence file names.</summary>
	public class LicenseProductInfo
	{
		public int ProductId { get; set; }

		public string ProductName { get; set; }

		public string CodeId { get; set; }
	}

	/// <summary>What an online activation sends with its request.</summary>
	public class ActExInfo
	{
		public ActExInfo(string language)
		{
			Language = language;
		}

		public string Language { get; private set; }
	}

	public partial class DataManager
	{
		public LicenseInfo LicenseInfo
		{
			get { return new LicenseInfo { Features = new Dictionary<string, string>() }; }
		}

		/// <summary>The product that UpdatePrmtProInfo recorded last.</summary>
		public ProductInfo ProductInfo
		{
			get { return All<ProductInfo>("PrmtPro").LastOrDefault() ?? new ProductInfo { ProductName = "" }; }
		}

		public void UpdatePrmtProInfo(string productName)
		{
			Put("PrmtPro", new ProductInfo { ProductName = productName ?? "" });
		}

		/// <summary>
		/// Reads the product of an XML licence file: the attributes id, name and codeid of its product
		/// element.
		/// </summary>
		public static LicenseProductInfo ParseLicenseFile(string path)
		{
			var product = XDocument.Load(path).Descendants("product").FirstOrDefault();
			if (product == null || product.Attribute("id") == null)
				throw new InvalidDataException("Not a licence file: " + path);
			return new LicenseProductInfo { ProductId = (int)product.Attribute("id"), ProductName = (string)product.Attribute("name"), CodeId = (string)product.Attribute("codeid") };
		}
	}

	/// <summary>The products registered on this computer; every activation is refused.</summary>
	public class ProductManager : IDisposable
	{
		const int ActivationRefused = unchecked((int)0x80004005);

		/// <summary>The stand-in keeps the products in its own database, whatever the folders.</summary>
		public static ProductManager Create(string rootPath, string dataPath)
		{
			return new ProductManager();
		}

		static StandInStore Open()
		{
			return StandInStore.Open("Data Source=Licensing", "Products");
		}

		public ProductInfo[] GetProductsByClient(string client)
		{
			return Open().Read<ProductInfo>("Products").Where(x => x.Client == client).ToArray();
		}

		public void CreateProduct(string client, string productName, int productId, string codeId)
		{
			Save(new ProductInfo { Client = client, ProdID = productId, ProductName = productName, CodeId = codeId });
		}

		public void SetLicenseNumber(string client, int productId, string licenseNumber)
		{
			var product = GetProductsByClient(client).FirstOrDefault(x => x.ProdID == productId);
			if (product == null)
				throw new InvalidOperationException("No product " + productId + " of " + client);
			product.LicenseNumber = licenseNumber;
			Save(product);
		}

		void Save(ProductInfo product)
		{
			var store = Open();
			foreach (var old in store.Table("Products").Where(x => (string)x["Client"] == product.Client && (long)x["ProdID"] == product.ProdID).ToArray())
				old.Remove();
			store.Add("Products", product);
		}

		public bool IsActivated(string client, int productId)
		{
			return false;
		}

		public void Activate(ProductInfo product, string activationCode)
		{
			throw new COMException("The activation code was refused", ActivationRefused);
		}

		public void Activate(string client, int productId, ActExInfo info, string language, string user, string email, string company)
		{
			throw new COMException("The activation server could not be reached", ActivationRefused);
		}

		public void Dispose()
		{
		}
	}
}
