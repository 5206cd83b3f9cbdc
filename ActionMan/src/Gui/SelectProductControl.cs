/*
 * Lets the user pick an installed product by checking each family and version pair against the
 * machine's uninstall registry entries. The two-argument constructor localizes the label, fills
 * the combo box from the registry, and throws when nothing matches. Picking an item writes its
 * family and version to ProgramLib variables, then calls SetupActions to set the root and data
 * folders. Combo items and both lists share indices, so the handler reads the lists by the
 * selected index.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace ActionMan.Gui
{
	public class SelectProductControl : UserControl
	{
		IContainer components;
		private Label selectProductLabel;
		private ComboBox productsComboBox;

		/// <summary>
		/// Appended to by FillProducts and never cleared, so a second call adds to the earlier
		/// entries.
		/// </summary>
		List<String> installedVersions = new List<String>();
		List<String> installedProductFamilies = new List<String>();

		/// <summary>
		/// Skips Localize and FillProducts, so the combo stays empty until FillProducts is called.
		/// </summary>
		public SelectProductControl()
		{
			InitializeComponent();
		}

		public SelectProductControl(string productFamilies, string productVersions)
		{
			InitializeComponent();
			this.Localize();
			FillProducts(productFamilies, productVersions);
		}

		public void Localize()
		{
			this.selectProductLabel.Text = Localizer.Localize("SelectProductText");
		}

		/// <summary>
		/// Both arguments are comma-separated lists. Every version is tried with every family,
		/// versions outermost, so "A,B" and "1,2" yield up to four entries. The combo items and
		/// both lists stay index-aligned.
		/// </summary>
		public void FillProducts(string targetProductFamilies, string targetProductVersions)
		{
			string[] productFamilies = targetProductFamilies.Split(',');

			foreach (var version in targetProductVersions.Split(','))
			{
				foreach (var productFamily in productFamilies)
				{
					string productName;
					// A new dictionary is built for each pair, and the whole uninstall key is
					// rescanned each time.
					if (IsProductExists(new Dictionary<string, string>()
					{
						{"ProductFamily", productFamily },
						{"DisplayVersion", version }
					}, out productName))
					{
						productsComboBox.Items.Add(productName);
						installedProductFamilies.Add(productFamily);
						installedVersions.Add(version);	
					}
				}
			}

			// Construction fails when no family and version pair is installed.
			if (installedProductFamilies.Count == 0)
			{
				productsComboBox.Enabled = false;
				throw new Exception("Product not installed");
			}
				
			// This raises SelectedIndexChanged, which stores the first match's family and version.
			productsComboBox.SelectedIndex = 0;
		}

		/// <summary>
		/// Returns true with the name of the first HKEY_LOCAL_MACHINE uninstall subkey whose values
		/// match every entry in prms. An empty prms matches the first subkey, if there is one.
		/// </summary>
		public bool IsProductExists(Dictionary<string, string> prms, out string installedProductName)
		{
			string uninstallRegKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

			using (RegistryKey uninstallKey = Registry.LocalMachine.OpenSubKey(uninstallRegKey, false))
			{
				string[] subKeysNames = uninstallKey.GetSubKeyNames();
				string lastkey = "";

				var isExists = subKeysNames.Any(keyName =>
				{
					// Any stops at the first match, so lastkey ends up holding the matching subkey
					// name.
					lastkey = keyName;
					// A subkey matches only when every named value equals the expected string
					// exactly. A missing value reads as null and fails.
					using (RegistryKey productKey = uninstallKey.OpenSubKey(keyName))
						return prms.All(x => (string)productKey.GetValue(x.Key) == x.Value);
				});

				// Set before the check, so callers get an empty string when no subkey matches.
				installedProductName = "";
				if (isExists)
				{
					// The shown name is the uninstall subkey name.
					installedProductName = lastkey;
					return true;
				}
			}

			return false;
		}

		private void productsComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ProgramLib.SetVariable("ProductFamily", installedProductFamilies[productsComboBox.SelectedIndex]);
			ProgramLib.SetVariable("ProductVersion", installedVersions[productsComboBox.SelectedIndex]);

			SetupActions.AutosetRootFolder(null);
			SetupActions.AutosetDataFolder(null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Both controls dock to the top. The label is added last, so it is docked first and sits
		/// above the combo box. Localize, called by the two-argument constructor, replaces the
		/// label's built-in text.
		/// </summary>
		private void InitializeComponent()
		{
			this.selectProductLabel = new System.Windows.Forms.Label();
			this.productsComboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// selectProductLabel
			// 
			this.selectProductLabel.AutoSize = true;
			this.selectProductLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.selectProductLabel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.selectProductLabel.Location = new System.Drawing.Point(0, 0);
			this.selectProductLabel.Name = "selectProductLabel";
			this.selectProductLabel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
			this.selectProductLabel.Size = new System.Drawing.Size(364, 22);
			this.selectProductLabel.TabIndex = 0;
			this.selectProductLabel.Text = "Выберите продукт, на который вы хотите установить аддон";
			// 
			// productsComboBox
			// 
			this.productsComboBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.productsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.productsComboBox.DropDownWidth = 405;
			this.productsComboBox.FormattingEnabled = true;
			this.productsComboBox.Location = new System.Drawing.Point(0, 22);
			this.productsComboBox.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.productsComboBox.Name = "productsComboBox";
			this.productsComboBox.Size = new System.Drawing.Size(405, 21);
			this.productsComboBox.TabIndex = 1;
			this.productsComboBox.SelectedIndexChanged += new System.EventHandler(this.productsComboBox_SelectedIndexChanged);
			// 
			// SelectProductControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.productsComboBox);
			this.Controls.Add(this.selectProductLabel);
			this.Name = "SelectProductControl";
			this.Size = new System.Drawing.Size(405, 184);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
