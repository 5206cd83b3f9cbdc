/*
 * Runs the administration tool's script actions end to end: each test writes its input files, runs
 * script lines through Run, then checks ProgramLib variables, the output Lines or the JSON
 * databases reopened through StandInStore, while Fails runs a line that must fail and returns its
 * exception. The Collection attribute keeps all tests in one xUnit collection, so none runs in
 * parallel while they share ProgramLib's static state and the data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Soldevio;
using Soldevio.Data;
using Soldevio.Data.Extensions;
using Xunit;

namespace ActionMan.Tests
{
	/// <summary>One script a group of actions, run as the console runs it.</summary>
	[Collection("ActionMan")]
	public class ActionTests : Script
	{
		[Fact]
		public void VariablesAndSetup()
		{
			// The quotes keep the space inside one value, and %tmp% and %name% are expanded within
			// it, giving Temp/Soldevio root.
			Run("name=Soldevio",
				"AutosetRootFolder folder=\"%tmp%/%name% root\"",
				"AutosetDataFolder",
				"CheckDiskSpace spaceneeded=1");
			Assert.Equal(Path.Combine(Temp, "Soldevio root"), ProgramLib.RootFolder);
			Assert.EndsWith("SOLDEVIO", ProgramLib.DataFolder);
			var ex = Assert.IsType<NotEnoughDiskSpaceException>(Fails("CheckDiskSpace spaceneeded=2000000000"));
			Assert.Equal(2000000000, ex.Needed);
		}

		[Fact]
		public void Databases()
		{
			Run("SetupDb db=ED",
				"BackupDb path=\"%tmp%/soldevio.backup\"",
				"DeleteDb");
			// DeleteDb without db= drops the Soldevio database only; the ED database set up above
			// stays.
			Assert.False(DataManager.IsDbExists(ProgramLib.MakeMainCS(), "Soldevio"));
			Assert.True(DataManager.IsDbExists(ProgramLib.MakeMainCS(), "ED"));
			// RestoreDb gets the folder, not the backup file, and still brings the Soldevio
			// database back.
			Run("RestoreDb path=%tmp%");
			Assert.True(DataManager.IsDbExists(ProgramLib.MakeMainCS(), "Soldevio"));
		}

		[Fact]
		public void Directions()
		{
			foreach (var prefix in new[] { "er", "re", "eg", "ge" })
				Direction(prefix);
			// GetDirections runs before RemoveDirection, so rg is in dirs yet gone from
			// GetDirectionsForUser; the service added as mt is linked as MT, and the later
			// service=* must not link it twice, which Single checks.
			Run("AddAllCrossDirections",
				"GetDirections out=dirs",
				"GetDirectionOrigin dir=gr out=origin",
				"RemoveDirection dir=rg",
				"UpdateDirectionCaps dir=er caps=\"a:1; b:2\"",
				"AddService name=mt",
				"AddDirectionService dir=er service=MT",
				"AddParsersToDb dir=er",
				"AddDirectionService dir=er service=*");
			Assert.Equal("er,re,eg,ge,rg,gr", ProgramLib.GetVariable("dirs"));
			Assert.Equal("Cross", ProgramLib.GetVariable("origin"));
			Assert.Contains("[de][ru]: [de][en]+[en][ru]", Lines);
			Assert.DoesNotContain(Dm.GetDirectionsForUser(), x => x.Id == "rg".PrefixToDirId());
			Assert.Equal("mt", Dm.GetDirectionServices(ER).Single().Name);
			Assert.Equal("a:1;b:2", Dm.SoldevioDataProvider.GetDirectionCaps(ER));
			Assert.Equal(ER, (int)StandInStore.Open(ProgramLib.GetDbInfo(Db.Soldevio).CS).Table("Parsers").Single()["DirId"]);
		}

		[Fact]
		public void DictionariesAndMemories()
		{
			Direction("er");
			Topic(ER, "Medical");
			File("dicts/a.txt");
			File("dicts/b.txt");
			File("mems/m1.tmx");
			File("mems/m2.tmx");
			// Only the first import names a profile, so only a joins Medical; mask=b* limits the
			// folder import to b.txt, and db=ED sends the Flex import to the ED database.
			Run("SetupDb db=ED",
				"ImportDictionary dir=er path=\"%tmp%/dicts/a.txt\" profile=Medical",
				"ImportDictionaries dir=er path=\"%tmp%/dicts\" mask=b* share=",
				"ImportFlex dir=er db=ED path=\"%tmp%/dicts/a.txt\"",
				"ImportLingData name=ling path=\"%tmp%/dicts/a.txt\"",
				"ImportSynonymicSetDict path=\"%tmp%/dicts/a.txt\"",
				"SetupEDAlphaList dir=er path=\"%tmp%/dicts/a.txt\"");
			var medical = Dm.GetTopicsForUser(ER).Single(x => x.Name == "Medical");
			Assert.Equal(new[] { "a" }, Dm.InnerGetDictionariesInfo(ER, Dm.GetTopicData(ER, medical.Guid).Dictionaries).Select(x => x.Name));
			Assert.Equal(new[] { "a", "b" }, Dm.GetDictionaries(ER).Select(x => x.Name));
			// One permission row for two dictionaries; the second import passed an empty share=.
			Assert.Single(StandInStore.Open(ProgramLib.GetDbInfo(Db.Soldevio).CS).Table("Permissions"));
			Assert.Equal(new[] { "LingData", "SynonymicSetDict", "EDAlphaList" }, StandInStore.Open(ProgramLib.GetDbInfo(Db.Soldevio).CS).Table("Imports").Select(x => (string)x["Kind"]));
			Assert.Equal("Flex", (string)StandInStore.Open(ProgramLib.GetDbInfo(Db.ED).CS).Table("Imports").Single()["Kind"]);
			// profile=MEDICAL still finds Medical, and ImportMemories imports m1 again beside m2,
			// so GetMemories holds two m1 records.
			Run("ImportMemory dir=er path=\"%tmp%/mems/m1.tmx\" profile=MEDICAL locs=\"en:Medical TM;ru:Медицина\"",
				"ImportMemories dir=er path=\"%tmp%/mems\"");
			Assert.Equal(new[] { "m1" }, Dm.InnerGetMemoriesInfo(ER, Dm.GetTopicData(ER, medical.Guid).Memories).Select(x => x.Name));
			Assert.Equal(new[] { "a" }, Dm.InnerGetDictionariesInfo(ER, Dm.GetTopicData(ER, medical.Guid).Dictionaries).Select(x => x.Name));
			Assert.Equal(new[] { "en:Medical TM", "ru:Медицина" }, StandInStore.Open(ProgramLib.GetDbInfo(Db.Soldevio).CS).Table("LocalizedStrings").Select(x => x["Language"] + ":" + x["Value"]));
			Assert.Equal(new[] { "m1", "m1", "m2" }, Dm.GetMemories(ER).Select(x => x.Name).OrderBy(x => x));
			var memory = Dm.GetMemories(ER).Single(x => x.Name == "m2");
			// The record goes straight into the table with two spaces, so the delete below shows
			// that "Hello world" with one space matches it; memory=M2 matches m2 regardless of
			// case.
			StandInStore.Open(ProgramLib.GetDbInfo(Db.Soldevio).CS).Add("MemoryRecords", new { DirId = ER, MemoryId = memory.Guid, Original = "Hello  world", Translation = "Привет" });
			Assert.Equal("Record not found", Fails("DeleteMemoryRecord dir=er memory=M2 original=Hi").Message);
			Run("DeleteMemoryRecord dir=er memory=M2 original=\"Hello world\"");
			Assert.Empty(Dm.FindRecords("Hello world", null, RecordSearchModes.None, new[] { memory.Guid }, ER, null));
		}

		[Fact]
		public void OtherData()
		{
			Direction("er");
			File("rules/algo.txt");
			File("dirs/er/algo.er");
			File("dirs/er/wwt.er");
			// The missing file in the last line is logged, not thrown, so the script ends normally
			// and adds no Imports row for it.
			Run("ImportAlgo dir=er path=\"%tmp%/rules/algo.txt\" lang=ru-RU",
				"ImportWwt dir=er path=\"%tmp%/rules/algo.txt\"",
				"ImportAlgo dir=er dirs_path=\"%tmp%/dirs\" lang=en",
				"ImportAlgoAndWwt dir=er dirs_path=\"%tmp%/dirs\"",
				"ImportBasicOntologyFromFile path=\"%tmp%/rules/algo.txt\"",
				"ImportUserOntologyFromFile path=\"%tmp%/rules/algo.txt\"",
				"ImportInnerTopics path=\"%tmp%/rules/algo.txt\"",
				"ImportTextTypes path=\"%tmp%/rules/algo.txt\"",
				"ImportAlgo dir=er path=\"%tmp%/missing.txt\"");
			var imports = StandInStore.Open(ProgramLib.GetDbInfo(Db.Soldevio).CS).Table("Imports");
			// Seven rows from nine lines: ImportAlgoAndWwt adds both a Rules and a WwtClasses row,
			// while inner topics and text types add none; Trim drops the space left when Details
			// is empty.
			Assert.Equal(new[] { "Rules 25", "WwtClasses 25", "Rules 9", "Rules 25", "WwtClasses 25", "BasicOntology", "UserOntology" },
				imports.Select(x => (x["Kind"] + " " + x["Details"]).Trim()));
			Assert.Equal(Path.Combine(Temp, "dirs", "er", "algo.er"), (string)imports[2]["File"]);
			Assert.Contains("algo", Dm.GetInnerTopics(ER).Select(x => x.Name));
			Assert.Contains("algo", Dm.GetTextTypes(ER).Select(x => ((UniversalTextTypeInfo)x).Name));
			Assert.Contains("File not exits: " + Path.Combine(Temp, "missing.txt"), Lines);
			// A missing dirs_path folder, unlike a missing file, throws.
			Assert.IsType<DirectoryNotFoundException>(Fails("ImportAlgoAndWwt dir=er dirs_path=nowhere"));
		}

		[Fact]
		public void Sharing()
		{
			Direction("er");
			File("a.txt");
			// The empty share= adds no permission, so all three rows below come from ShareObject;
			// the repeated AddGroup must neither add a role nor clear the description, and *
			// stands for everyone.
			Run("ImportDictionary dir=er path=\"%tmp%/a.txt\" share=",
				"AddGroup name=Translators description=\"Our translators\"",
				"AddGroup name=Translators",
				"ShareObject type=dictionary dir=er name=a permission=use groups=\"Translators, *\"",
				"ShareObject type=Dirrection dir=er permission=use groups=system",
				"RenameObject type=dictionary dir=er from=A to=Glossary");
			var role = Dm.GetRoles().Single();
			Assert.Equal("Our translators", role.Description);
			var permissions = StandInStore.Open(ProgramLib.GetDbInfo(Db.Soldevio).CS).Table("Permissions");
			Assert.Equal(new[] { role.Guid, BuildinPrincipals.EveryoneId, BuildinPrincipals.SystemId }, permissions.Select(x => (Guid)x["Principal"]));
			Assert.Equal("Glossary", Dm.GetDictionaries(ER).Single().Name);
			Assert.Equal("Unknown principal name: EVERYONE", Fails("ShareObject type=dictionary dir=er name=Glossary permission=use groups=EVERYONE").Message);
			Assert.Equal("Unknown user name: bob", Fails("ShareObject type=memory dir=er id=" + Guid.NewGuid() + " permission=use users=bob").Message);
		}

		[Fact]
		public void ServicesAndModels()
		{
			Direction("er");
			Topic(ER, "Medical");
			File("model.zip", "12345");
			// The second import under NEWS leaves one model with the later name; the model,
			// service and profile names below match regardless of case.
			Run("AddService name=smt1",
				"ImportSmtModel dir=er model=news path=\"%tmp%/model.zip\"",
				"ImportSmtModel dir=er model=NEWS path=\"%tmp%/model.zip\"",
				"AddSmtModelService model=News service=SMT1",
				"SetTopicSmtModel dir=er model=news profile=medical",
				"ReplaceStringInAllServiceAddresses old=smt1/ new=smt2/",
				"ReplaceStringInAllModelStorageCs old=localhost new=db2");
			var model = Dm.GetSmtModels().Single();
			Assert.Equal("NEWS", model.Name);
			Assert.Equal(model.Guid, Dm.GetTopicData(ER, Dm.GetTopicsForUser(ER).Single(x => x.Name == "Medical").Guid).GetSmtModel());
			Assert.EndsWith("/smt2/Translator.svc", Dm.GetServiceData(Dm.GetServicesInfo().Single().Id).Address);
			Assert.StartsWith("Data Source=db2", Dm.GetSmtModelData(model.Guid).StorageCs);
			Assert.Contains("Model guid: " + model.Guid, Lines);
		}

		[Fact]
		public void Files()
		{
			var config = File("root/AS/web.config", "<add connectionString=\"Data Source=old,1433\" />");
			var other = File("root/Clients/x.config", "nothing");
			var topics = File("topics.txt", "");
			// $1 keeps the captured server name, so Data Source=old,1433 becomes Data
			// Source=new-old,1433; SetPredefinedTopic writes objtype, objname, dir and topic as
			// one tab-separated line and creates no file that is missing.
			Run("AutosetRootFolder folder=\"%tmp%/root\"",
				"ReplaceStringInAllConfigFiles old=\"Source=(\\w+),\" new=\"Source=new-$1,\"",
				"SetPredefinedTopic path=\"%tmp%/topics.txt\" topic=Medical objtype=Dictionary objname=a dir=er",
				"SetPredefinedTopic path=\"%tmp%/none.txt\" topic=Medical objtype=Dictionary objname=a dir=er");
			Assert.Equal("<add connectionString=\"Data Source=new-old,1433\" />", System.IO.File.ReadAllText(config));
			Assert.Equal("nothing", System.IO.File.ReadAllText(other));
			Assert.Equal("Dictionary\ta\ter\tMedical\n", System.IO.File.ReadAllText(topics));
			Assert.False(System.IO.File.Exists(Path.Combine(Temp, "none.txt")));
		}

		[Fact]
		public void PreprocessorsAndConverters()
		{
			File("conv/a.dll");
			// files= takes a ;-separated list and RemoveIFConverters a space-separated one, so of
			// a, b and c only b.dll stays; AddPreprocessors adds two permission rows.
			Run("AddPreprocessors",
				"AddIFConverters folder=\"%tmp%/conv\"",
				"AddIFConverters files=\"b.dll;c.dll\"",
				"RemoveIFConverters files=\"a.dll c.dll\"");
			Assert.Equal(new[] { "Standard", "Smiles" }, Dm.GetPreprocessorsInfo().Select(x => x.Name));
			var store = StandInStore.Open(ProgramLib.GetDbInfo(Db.Soldevio).CS);
			Assert.Equal(2, store.Table("Permissions").Count());
			Assert.Equal(new[] { "b.dll" }, store.Table("IFConverters").Select(x => (string)x["File"]));
		}

		[Fact]
		public void LicenceStaysRefused()
		{
			// The licence check never succeeds, so CheckLicenseFeature falls back to default=,
			// False without it; CheckLicense refuses with the name UpdatePrmtPro recorded unless
			// product_name= gives another, and SyncDataTRRU runs through unless throw=true.
			Run("AutosetLicenseState",
				"CheckLicenseFeature name=Server out=server default=true",
				"CheckLicenseFeature name=Server out=server2",
				"UpdatePrmtPro productname=\"Soldevio Server\"",
				"SyncDataTRRU langs=\"en, ru\"");
			Assert.Equal("NotActivated", ProgramLib.GetVariable("LicenseState"));
			Assert.Equal("True", ProgramLib.GetVariable("server"));
			Assert.Equal("False", ProgramLib.GetVariable("server2"));
			Assert.Equal(string.Format(Localizer.Localize("activatedProductRequired"), "Soldevio Server"), Fails("CheckLicense").Message);
			Assert.Equal(string.Format(Localizer.Localize("activatedProductRequired"), "X"), Fails("CheckLicense product_name=X").Message);
			Assert.IsType<WebException>(Fails("SyncDataTRRU throw=true"));
		}

		[Fact]
		public void TopicSettings()
		{
			Direction("er");
			Topic(ER, "Medical");
			File("a.txt");
			File("b.txt");
			Run("ImportDictionary dir=er path=\"%tmp%/a.txt\"",
				"ImportDictionary dir=er path=\"%tmp%/b.txt\"",
				"UpdateTopicData dir=er profile=medical data=\"dicts: b, a; tmoptions: c, s\"",
				"GetTopicData dir=er profile=Medical out=settings",
				"UpdateTopicData dir=er profile=Medical data=\"dicts: -b\"",
				"GetTopicData dir=er profile=Medical");
			// Each setting comes back on its own line ending in ;, dictionaries in the given
			// order; line ends become \r\n so the check holds on any platform.
			Assert.Equal("dicts: b, a;\r\ntmoptions: c, s;\r\n", ProgramLib.GetVariable("settings").Replace(Environment.NewLine, "\r\n"));
			// dicts: -b removes b and keeps tmoptions; without out= the text lands in OutValue.
			Assert.Equal("dicts: a;\r\ntmoptions: c, s;\r\n", ProgramLib.OutValue.Replace(Environment.NewLine, "\r\n"));
		}

		[Fact]
		public void IisIsUnreachable()
		{
			Run("AutosetRootFolder folder=%tmp%",
				"CreateIISSite name=Soldevio folder=AS",
				"IISDeleteApp name=Soldevio path=AS",
				"SetAppPoolPropValue name=Soldevio prop=processModel/idleTimeout value=0");
			// The IIS actions don't throw; the script logs the IIS start failure instead.
			Assert.Contains("IIS initialization error. IIS Version -1", Lines);
		}
	}
}
