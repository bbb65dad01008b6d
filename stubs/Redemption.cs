// STAND-IN for Redemption (the Outlook MAPI object library, namespace Redemption): a small working replacement with only
// the members the add-in uses. A mail profile is an XML data file (Profile > Store > Folder > Item, see README/example
// sample-profile.xml). Opened items are working copies: changes reach the file only on Save(); Save/Delete/Move write it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace Redemption
{
	public enum rdoItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3, olJournalItem = 4, olNoteItem = 5, olPostItem = 6, olDistributionListItem = 7 }
	public enum rdoDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9, olFolderContacts = 10, olFolderJournal = 11, olFolderNotes = 12, olFolderTasks = 13, olFolderDrafts = 16 }
	public enum rdoGender { olUnspecified = 0, olFemale = 1, olMale = 2 }
	public enum rdoSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }
	public enum redDeleteFlags { dfSoftDelete = 0, dfMoveToDeletedItems = 1, dfHardDelete = 2 }

	// ---- data model of the profile file ----
	internal class PBag : Dictionary<string, string>
	{
		public PBag() : base(StringComparer.OrdinalIgnoreCase) { }
		public PBag(IDictionary<string, string> d) : base(d, StringComparer.OrdinalIgnoreCase) { }
		public string Get(string k) { string v; return TryGetValue(k, out v) ? v : null; }
		public void Set(string k, string v) { if (string.IsNullOrEmpty(v)) Remove(k); else this[k] = v; }
	}
	internal class PItem
	{
		public string EntryID; public DateTime Modified; public PFolder Folder;
		public PBag Props = new PBag(); public List<PBag> Attachments = new List<PBag>(), Members = new List<PBag>();
		public string Get(string n)
		{
			if (n.Equals("EntryID", StringComparison.OrdinalIgnoreCase)) return EntryID;
			if (n.Equals("LastModificationTime", StringComparison.OrdinalIgnoreCase)) return PConv.Str(Modified);
			return Props.Get(n);
		}
	}
	internal class PFolder
	{
		public string EntryID, Name, Class, Default; public PStore Store; public PFolder Parent;
		public List<PFolder> Folders = new List<PFolder>(); public List<PItem> Items = new List<PItem>();
		static readonly string[] s_FolderClasses = { "IPF.Note", "IPF.Appointment", "IPF.Contact", "IPF.Task", "IPF.Journal", "IPF.StickyNote", "IPF.Post" };
		internal static readonly string[] s_MsgClasses = { "IPM.Note", "IPM.Appointment", "IPM.Contact", "IPM.Task", "IPM.Activity", "IPM.StickyNote", "IPM.Post", "IPM.DistList" };
		public int ItemType
		{
			get
			{
				for (int i = 0; i < s_FolderClasses.Length; i++)
					if (string.Equals(Class, s_FolderClasses[i], StringComparison.OrdinalIgnoreCase) || (Class ?? "").StartsWith(s_FolderClasses[i] + ".", StringComparison.OrdinalIgnoreCase)) return i;
				return 0;
			}
		}
		public IEnumerable<PFolder> All() { yield return this; foreach (var f in Folders) foreach (var g in f.All()) yield return g; }
		public string Path => Parent == null ? "\\\\" + Store.Name : Parent.Path + "\\" + Name;
	}
	internal class PStore
	{
		public string EntryID, Name; public bool IsDefault; public PFolder Root; public PProfile Profile;
		public PFolder FindFolder(string id) => Root.All().FirstOrDefault(f => string.Equals(f.EntryID, id, StringComparison.OrdinalIgnoreCase));
		public PItem FindItem(string id) => Root.All().SelectMany(f => f.Items).FirstOrDefault(i => string.Equals(i.EntryID, id, StringComparison.OrdinalIgnoreCase));
		public PFolder Special(rdoDefaultFolders d) { string n = d.ToString().Substring(8); return Root.All().FirstOrDefault(f => string.Equals(f.Default, n, StringComparison.OrdinalIgnoreCase)); }
	}
	internal class PProfile
	{
		public string Name, File; public List<PStore> Stores = new List<PStore>(); public List<PBag> AddressBook = new List<PBag>();
		public PStore DefaultStore => Stores.FirstOrDefault(s => s.IsDefault) ?? Stores.FirstOrDefault();
		static readonly Random s_rnd = new Random();
		public static string NewID() { var b = new byte[16]; lock (s_rnd) s_rnd.NextBytes(b); return "00000000" + BitConverter.ToString(b).Replace("-", ""); }

		public static PProfile Load(string file)
		{
			var x = XDocument.Load(file).Root;
			var p = new PProfile { File = file, Name = (string)x.Attribute("Name") ?? System.IO.Path.GetFileNameWithoutExtension(file) };
			foreach (var e in x.Elements("AddressEntry")) p.AddressBook.Add(Sub(e));
			foreach (var e in x.Elements("Store"))
			{
				var s = new PStore { EntryID = (string)e.Attribute("EntryID") ?? NewID(), Name = (string)e.Attribute("Name") ?? "Store", IsDefault = (bool?)e.Attribute("Default") == true, Profile = p };
				s.Root = LoadFolder(e.Element("Folder") ?? new XElement("Folder", new XAttribute("Name", "Root")), s, null);
				p.Stores.Add(s);
			}
			return p;
		}
		static PBag Sub(XElement e) { var b = new PBag(); foreach (var a in e.Attributes()) b[XmlConvert.DecodeName(a.Name.LocalName)] = a.Value; return b; }
		static PFolder LoadFolder(XElement e, PStore s, PFolder parent)
		{
			var f = new PFolder { EntryID = (string)e.Attribute("EntryID") ?? NewID(), Name = (string)e.Attribute("Name") ?? "", Class = (string)e.Attribute("Class") ?? "IPF.Note", Default = (string)e.Attribute("Default"), Store = s, Parent = parent };
			foreach (var ie in e.Elements("Item"))
			{
				var i = new PItem { EntryID = (string)ie.Attribute("EntryID") ?? NewID(), Folder = f, Modified = ie.Attribute("Modified") != null ? PConv.ToDate(ie.Attribute("Modified").Value) : new DateTime(2020, 1, 1) };
				foreach (var c in ie.Elements())
					if (c.Name == "Attachment") i.Attachments.Add(Sub(c));
					else if (c.Name == "Member") i.Members.Add(Sub(c));
					else if (c.Name == "Prop") i.Props[(string)c.Attribute("Name") ?? ""] = c.Value;
					else i.Props[XmlConvert.DecodeName(c.Name.LocalName)] = c.Value;
				if (i.Props.Get("MessageClass") == null) i.Props["MessageClass"] = PFolder.s_MsgClasses[f.ItemType];
				f.Items.Add(i);
			}
			foreach (var c in e.Elements("Folder")) f.Folders.Add(LoadFolder(c, s, f));
			return f;
		}
		static XElement Sub(string n, PBag b) => new XElement(n, b.Select(kv => new XAttribute(XmlConvert.EncodeLocalName(kv.Key), kv.Value)));
		static XElement WriteFolder(PFolder f) => new XElement("Folder", new XAttribute("EntryID", f.EntryID), new XAttribute("Name", f.Name), new XAttribute("Class", f.Class),
			f.Default != null ? new XAttribute("Default", f.Default) : null,
			f.Items.Select(i => new XElement("Item", new XAttribute("EntryID", i.EntryID), new XAttribute("Modified", PConv.Str(i.Modified)),
				i.Props.Where(kv => kv.Key != "MessageClass" || kv.Value != PFolder.s_MsgClasses[f.ItemType]).Select(kv => XmlConvert.EncodeLocalName(kv.Key) == kv.Key
					? new XElement(kv.Key, kv.Value) : new XElement("Prop", new XAttribute("Name", kv.Key), kv.Value)), i.Attachments.Select(b => Sub("Attachment", b)), i.Members.Select(b => Sub("Member", b)))),
			f.Folders.Select(WriteFolder));
		public void Write()
		{
			var x = new XElement("Profile", new XAttribute("Name", Name), AddressBook.Select(b => Sub("AddressEntry", b)),
				Stores.Select(s => new XElement("Store", new XAttribute("EntryID", s.EntryID), new XAttribute("Name", s.Name), s.IsDefault ? new XAttribute("Default", "true") : null, WriteFolder(s.Root))));
			using (var w = XmlWriter.Create(File, new XmlWriterSettings { Indent = true, IndentChars = "\t", NewLineHandling = NewLineHandling.Entitize }))
				x.Save(w);
		}
	}

	// ---- value conversion, MAPI tags and errors ----
	internal static class PConv
	{
		public static readonly DateTime None = new DateTime(4501, 1, 1);
		public const uint E_NOT_FOUND = 0x8004010F, E_LOGON_FAILED = 0x80040111, E_USER_CANCEL = 0x80040113, E_OBJECT_DELETED = 0x8004010A, E_INVALIDARG = 0x80070057;
		public static COMException Err(uint code, string msg) => new COMException(msg, unchecked((int)code));
		public static bool Has(object o) => o != null && !(o is System.Reflection.Missing) && !(o is DBNull);
		public static DateTime Now() => new DateTime(DateTime.Now.Ticks, DateTimeKind.Unspecified);
		public static DateTime ToDate(string s) => DateTime.SpecifyKind(DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind), DateTimeKind.Unspecified);
		public static string Str(object v)
		{
			switch (v)
			{
				case null: return null;
				case string s: return s;
				case DateTime d: return d.ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
				case bool b: return b ? "true" : "false";
				case byte[] a: return BitConverter.ToString(a).Replace("-", "");
				case Enum e: return Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture);
				case Array a: return string.Join("\n", a.Cast<object>().Select(Str));
				default: return Convert.ToString(v, CultureInfo.InvariantCulture);
			}
		}
		public static object Typed(string s, int type)
		{
			if (s == null) return null;
			try
			{
				switch (type)
				{
					case 0x2: case 0x3: return int.Parse(s, CultureInfo.InvariantCulture);
					case 0x14: return long.Parse(s, CultureInfo.InvariantCulture);
					case 0x4: case 0x5: return double.Parse(s, CultureInfo.InvariantCulture);
					case 0xB: return s == "true" || s == "1";
					case 0x40: return ToDate(s);
					case 0x102: return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(i * 2, 2), 16)).ToArray();
					case 0x101E: case 0x101F: return s.Split('\n');
				}
			}
			catch (FormatException) { }
			return s;
		}
		static readonly Dictionary<int, string> s_Tags = new Dictionary<int, string> {
			{0x001A,"MessageClass"},{0x0037,"Subject"},{0x1000,"Body"},{0x0036,"Sensitivity"},{0x3A00,"Account"},{0x3A42,"Birthday"},{0x3A41,"Anniversary"},
			{0x3A4D,"Gender"},{0x3A06,"FirstName"},{0x3A11,"LastName"},{0x3A44,"MiddleName"},{0x3A16,"CompanyName"},{0x3A17,"JobTitle"},{0x3A45,"Title"},
			{0x3A05,"Suffix"},{0x3A4F,"NickName"},{0x3A18,"Department"},{0x3A19,"OfficeLocation"},{0x3A08,"BusinessTelephoneNumber"},{0x3A09,"HomeTelephoneNumber"},
			{0x3A1C,"MobileTelephoneNumber"},{0x3A4A,"CustomerID"},{0x3A07,"GovernmentIDNumber"},{0x3A30,"AssistantName"},{0x3A4E,"ManagerName"},{0x3A46,"Profession"},
			{0x3A48,"Spouse"},{0x3A51,"BusinessHomePage"},{0x3A50,"PersonalHomePage"},{0x3A58,"Children"},{0x3A49,"ComputerNetworkName"},{0x3A4C,"FTPSite"},
			{0x3A0C,"Language"},{0x3A10,"OrganizationalIDNumber"},{0x3008,"LastModificationTime"},{0x3007,"CreationTime"},{0x0E06,"ReceivedTime"},{0x0039,"SentOn"},
			{0x0C1A,"SenderName"},{0x0C1F,"SenderEmailAddress"},{0x0E04,"To"},{0x0E03,"CC"},{0x3FDE,"InternetCodepage"},{0x3707,"FileName"},{0x3001,"DisplayName"} };
		// A tag (int/uint/long, "0x..." or a DASL ".../proptag/0x...") maps to a bag key and a MAPI type; other strings
		// (named-property DASL names, or plain property names) are keys themselves.
		public static string Key(object tag, out int type)
		{
			type = 0x1F;
			string s = tag as string;
			if (s != null)
			{
				int k = s.IndexOf("/proptag/0x", StringComparison.OrdinalIgnoreCase);
				string hex = k >= 0 ? s.Substring(k + 11) : s.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? s.Substring(2) : null;
				int t;
				if (hex == null)
				{
					if (s.Length > 4 && s.Contains("/") && int.TryParse(s.Substring(s.Length - 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out t)) type = t;
					return s;
				}
				tag = long.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			long n = Convert.ToInt64(tag) & 0xFFFFFFFF;
			type = (int)(n & 0xFFFF);
			int id = (int)(n >> 16);
			string name;
			return s_Tags.TryGetValue(id, out name) ? name : "Tag" + id.ToString("X4");
		}
		public static object GetField(PBag b, object tag) { int t; string k = Key(tag, out t); return Typed(b.Get(k), t); }
		public static void SetField(PBag b, object tag, object v) { int t; b.Set(Key(tag, out t), Str(v)); }
		public static int Compare(string a, string b)
		{
			double x, y; DateTime d, e;
			if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y)) return x.CompareTo(y);
			if (a.Length > 5 && b.Length > 5 && DateTime.TryParse(a, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) && DateTime.TryParse(b, CultureInfo.InvariantCulture, DateTimeStyles.None, out e)) return d.CompareTo(e);
			return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
		}
	}

	// Items.Restrict: "[Prop] op 'literal'" joined with And / Or / Not and parentheses; case-insensitive.
	internal class RestrictParser
	{
		readonly string s; int p;
		RestrictParser(string s) { this.s = s; }
		public static Func<PItem, bool> Parse(string filter)
		{
			var r = new RestrictParser(filter ?? "");
			var f = r.Or(); r.Ws();
			if (r.p < r.s.Length) throw r.Bad();
			return f;
		}
		void Ws() { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }
		bool Word(string w)
		{
			Ws();
			if (string.Compare(s, p, w, 0, w.Length, StringComparison.OrdinalIgnoreCase) != 0 || (p + w.Length < s.Length && char.IsLetterOrDigit(s[p + w.Length]))) return false;
			p += w.Length; return true;
		}
		bool Ch(char c) { Ws(); if (p < s.Length && s[p] == c) { p++; return true; } return false; }
		Exception Bad() => PConv.Err(PConv.E_INVALIDARG, "Invalid restriction at " + p + ": " + s);
		Func<PItem, bool> Or() { var a = And(); while (Word("Or")) { var x = a; var y = And(); a = i => x(i) || y(i); } return a; }
		Func<PItem, bool> And() { var a = Not(); while (Word("And")) { var x = a; var y = Not(); a = i => x(i) && y(i); } return a; }
		Func<PItem, bool> Not()
		{
			if (Word("Not")) { var a = Not(); return i => !a(i); }
			if (Ch('(')) { var a = Or(); if (!Ch(')')) throw Bad(); return a; }
			if (!Ch('[')) throw Bad();
			int e = s.IndexOf(']', p); if (e < 0) throw Bad();
			string name = s.Substring(p, e - p).Trim(); p = e + 1; Ws();
			string op = new[] { "<>", "<=", ">=", "=", "<", ">" }.FirstOrDefault(o => string.CompareOrdinal(s, p, o, 0, o.Length) == 0);
			if (op == null) throw Bad();
			p += op.Length;
			string lit = Lit();
			return i =>
			{
				int c = PConv.Compare(i.Get(name) ?? "", lit);
				switch (op) { case "=": return c == 0; case "<>": return c != 0; case "<": return c < 0; case "<=": return c <= 0; case ">": return c > 0; default: return c >= 0; }
			};
		}
		string Lit()
		{
			Ws();
			if (p < s.Length && (s[p] == '\'' || s[p] == '"'))
			{
				char q = s[p++]; var sb = new StringBuilder();
				while (p < s.Length)
				{
					if (s[p] != q) { sb.Append(s[p++]); continue; }
					if (p + 1 < s.Length && s[p + 1] == q) { sb.Append(q); p += 2; continue; }
					p++; return sb.ToString();
				}
				throw Bad();
			}
			int b = p;
			while (p < s.Length && !char.IsWhiteSpace(s[p]) && s[p] != ')') p++;
			if (b == p) throw Bad();
			return s.Substring(b, p - b);
		}
	}

	// ---- session, stores, folders ----
	public interface IRDOSession { string ProfileName { get; } }

	public class RDOSession : IRDOSession
	{
		PProfile m_p;
		/// <summary>Folder where Logon(name) looks for "name.xml" (env RDO_PROFILE_DIR, else the application folder).</summary>
		public static string ProfileFolder = Environment.GetEnvironmentVariable("RDO_PROFILE_DIR") ?? AppDomain.CurrentDomain.BaseDirectory;
		PProfile P => m_p ?? throw PConv.Err(0x80040605, "Not logged on");
		/// <summary>Opens a profile: a path to a profile file, or a name looked up as ProfileFolder/name.xml; empty: env RDO_PROFILE or "sample-profile".</summary>
		public void Logon(object ProfileName = null, object Password = null, object ShowDialog = null, object NewSession = null, object ParentWindowHandle = null, object NoMailbox = null)
		{
			string s = ProfileName as string;
			if (string.IsNullOrEmpty(s)) s = Environment.GetEnvironmentVariable("RDO_PROFILE") ?? "sample-profile";
			string f = File.Exists(s) ? s : Path.Combine(ProfileFolder, s.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? s : s + ".xml");
			if (!File.Exists(f)) throw PConv.Err(PConv.E_LOGON_FAILED, "Profile not found: " + s);
			LogonFromFile(f);
		}
		/// <summary>
		/// Reads a whole XML file into memory in this stub, unlike Redemption, whose Logon opens a
		/// MAPI profile.
		/// </summary>
		public void LogonFromFile(string path) { m_p = PProfile.Load(Path.GetFullPath(path)); }
		public void Logoff() { m_p = null; }
		public bool LoggedOn => m_p != null;
		public string ProfileName => P.Name;
		/// <summary>Full path of the profile data file (stand-in only).</summary>
		public string ProfileFile => P.File;
		public RDOStores Stores => new RDOStores(P);
		public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType) => Stores.DefaultStore.GetDefaultFolder(FolderType);
		public RDOStore GetStoreFromID(string StoreID, object Flags = null) => Stores.GetStoreFromID(StoreID, Flags);
		IEnumerable<PStore> Scope(object storeID) => PConv.Has(storeID) ? new[] { Stores.GetStoreFromID((string)storeID).m_s } : P.Stores.AsEnumerable();
		public RDOFolder GetFolderFromID(string EntryID, object StoreID = null, object Flags = null)
			=> RDOFolder.Wrap(Scope(StoreID).Select(s => s.FindFolder(EntryID)).FirstOrDefault(f => f != null)) ?? throw PConv.Err(PConv.E_NOT_FOUND, "Folder not found: " + EntryID);
		public RDOMail GetMessageFromID(string EntryID, object StoreID = null, object Flags = null)
		{
			var i = Scope(StoreID).Select(s => s.FindItem(EntryID)).FirstOrDefault(x => x != null);
			return i != null ? RDOMail.Open(i) : throw PConv.Err(PConv.E_NOT_FOUND, "Message not found: " + EntryID);
		}
		public RDOAddressEntry GetAddressEntryFromID(string EntryID, object Flags = null)
		{
			var b = P.AddressBook.FirstOrDefault(x => string.Equals(x.Get("EntryID"), EntryID, StringComparison.OrdinalIgnoreCase));
			return b != null ? new RDOAddressEntry(b) : throw PConv.Err(PConv.E_NOT_FOUND, "Address entry not found: " + EntryID);
		}
	}

	public class RDOStores : IEnumerable<RDOStore>
	{
		readonly PProfile m_p; int m_pos = -1;
		internal RDOStores(PProfile p) { m_p = p; }
		public int Count => m_p.Stores.Count;
		public RDOStore Item(object Index) => new RDOStore(m_p.Stores[Convert.ToInt32(Index) - 1]);
		[IndexerName("Default")] public RDOStore this[object Index] => Item(Index);
		public RDOStore GetFirst() { m_pos = 0; return GetNext_(); }
		public RDOStore GetNext() { m_pos++; return GetNext_(); }
		RDOStore GetNext_() => m_pos >= 0 && m_pos < Count ? new RDOStore(m_p.Stores[m_pos]) : null;
		public RDOStore DefaultStore => m_p.DefaultStore != null ? new RDOStore(m_p.DefaultStore) : null;
		public RDOStore GetStoreFromID(string StoreID, object Flags = null)
		{
			var s = m_p.Stores.FirstOrDefault(x => string.Equals(x.EntryID, StoreID, StringComparison.OrdinalIgnoreCase));
			return s != null ? new RDOStore(s) : throw PConv.Err(PConv.E_NOT_FOUND, "Store not found: " + StoreID);
		}
		public IEnumerator<RDOStore> GetEnumerator() => m_p.Stores.ToList().Select(s => new RDOStore(s)).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class RDOStore
	{
		internal readonly PStore m_s;
		internal RDOStore(PStore s) { m_s = s; }
		public string EntryID => m_s.EntryID;
		public string Name => m_s.Name;
		public RDOFolder IPMRootFolder => RDOFolder.Wrap(m_s.Root);
		/// <summary>
		/// This stub returns the same folder as IPMRootFolder. In Redemption, RootFolder is the
		/// store's root, and IPMRootFolder is the IPM subtree below it.
		/// </summary>
		public RDOFolder RootFolder => RDOFolder.Wrap(m_s.Root);
		public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType)
			=> RDOFolder.Wrap(m_s.Special(FolderType)) ?? throw PConv.Err(PConv.E_NOT_FOUND, "No default folder " + FolderType + " in " + Name);
		public RDOFolder GetFolderFromID(string EntryID, object Flags = null)
			=> RDOFolder.Wrap(m_s.FindFolder(EntryID)) ?? throw PConv.Err(PConv.E_NOT_FOUND, "Folder not found: " + EntryID);
		public RDOMail GetMessageFromID(string EntryID, object Flags = null)
		{
			var i = m_s.FindItem(EntryID);
			return i != null ? RDOMail.Open(i) : throw PConv.Err(PConv.E_NOT_FOUND, "Message not found: " + EntryID);
		}
	}

	public class RDOFolder
	{
		internal readonly PFolder m_f;
		internal RDOFolder(PFolder f) { m_f = f; }
		internal static RDOFolder Wrap(PFolder f) => f == null ? null : new RDOFolder2(f);
		public string EntryID => m_f.EntryID;
		public string StoreID => m_f.Store.EntryID;
		public string Name => m_f.Name;
		public int DefaultItemType => m_f.ItemType;
		public string DefaultMessageClass => PFolder.s_MsgClasses[m_f.ItemType];
		public RDOFolders Folders => new RDOFolders(m_f);
		public RDOItems Items => new RDOItems(m_f, m_f.Items.ToList());
		public RDOFolder Parent => Wrap(m_f.Parent);
		public RDOStore Store => new RDOStore(m_f.Store);
	}
	public class RDOFolder2 : RDOFolder
	{
		internal RDOFolder2(PFolder f) : base(f) { }
		public string FolderPath => m_f.Path;
	}

	public class RDOFolders : IEnumerable<RDOFolder>
	{
		readonly List<PFolder> m_list; int m_pos = -1;
		internal RDOFolders(PFolder f) { m_list = f.Folders.ToList(); }
		public int Count => m_list.Count;
		public RDOFolder Item(object Index) => RDOFolder.Wrap(Index is string s ? m_list.FirstOrDefault(f => string.Equals(f.Name, s, StringComparison.OrdinalIgnoreCase)) : m_list[Convert.ToInt32(Index) - 1]);
		[IndexerName("Default")] public RDOFolder this[object Index] => Item(Index);
		public RDOFolder GetFirst() { m_pos = 0; return Cur(); }
		public RDOFolder GetNext() { m_pos++; return Cur(); }
		RDOFolder Cur() => m_pos >= 0 && m_pos < m_list.Count ? RDOFolder.Wrap(m_list[m_pos]) : null;
		public IEnumerator<RDOFolder> GetEnumerator() => m_list.Select(RDOFolder.Wrap).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	// ---- items ----
	public class RDOItems : IEnumerable<RDOMail>
	{
		readonly PFolder m_f; internal List<PItem> m_list; int m_pos = -1; MAPITable m_table;
		internal RDOItems(PFolder f, List<PItem> list) { m_f = f; m_list = list; }
		public int Count => m_list.Count;
		public RDOMail Item(object Index) => RDOMail.Open(m_list[Convert.ToInt32(Index) - 1]);
		[IndexerName("Default")] public RDOMail this[object Index] => Item(Index);
		public RDOMail GetFirst() { m_pos = 0; return Cur(); }
		public RDOMail GetNext() { m_pos++; return Cur(); }
		public RDOMail GetLast() { m_pos = m_list.Count - 1; return Cur(); }
		RDOMail Cur() => m_pos >= 0 && m_pos < m_list.Count ? RDOMail.Open(m_list[m_pos]) : null;
		public RDOItems Restrict(string Filter) { var f = RestrictParser.Parse(Filter); return new RDOItems(m_f, m_list.Where(f).ToList()); }
		public MAPITable MAPITable => m_table ?? (m_table = new MAPITable(this));
		/// <summary>Sorts the cursor by the first column ("LastModificationTime" or a property name); Descending = true for newest/highest first.</summary>
		public void Sort(object Columns, object Descending = null)
		{
			string col = (Convert.ToString(Columns) ?? "").Split(',')[0].Trim().Trim('[', ']');
			bool desc = PConv.Has(Descending) && Convert.ToBoolean(Descending);
			// Columns other than LastModificationTime are compared as upper-cased text in this
			// stub, so numbers and dates sort by their characters, not by value.
			Func<PItem, IComparable> key = col.Equals("LastModificationTime", StringComparison.OrdinalIgnoreCase) ? (Func<PItem, IComparable>)(i => i.Modified) : i => (i.Get(col) ?? "").ToUpperInvariant();
			m_list = (desc ? m_list.OrderByDescending(key) : m_list.OrderBy(key)).ToList();
			m_pos = -1;
		}
		/// <summary>A new unsaved item (message class string or rdoItemType number; default: the folder's type). Save() stores it.</summary>
		public RDOMail Add(object Type = null)
		{
			string cls = Type is string s ? s : PFolder.s_MsgClasses[PConv.Has(Type) ? Convert.ToInt32(Type) : m_f.ItemType];
			var m = RDOMail.Create(cls);
			m.m_folder = m_f; m.m_id = PProfile.NewID(); m.m_lmt = PConv.Now();
			m.m_props = new PBag { ["MessageClass"] = cls }; m.m_att = new List<PBag>(); m.m_mem = new List<PBag>();
			return m;
		}
		public IEnumerator<RDOMail> GetEnumerator() => m_list.ToList().Select(RDOMail.Open).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class MAPITable
	{
		readonly RDOItems m_items;
		internal MAPITable(RDOItems items) { m_items = items; }
		/// <summary>Ignored (a speed hint in MAPI).</summary>
		public object Columns { get; set; }
		public void Sort(object Columns, object Descending = null) => m_items.Sort(Columns, Descending);
	}

	public class RDOMail
	{
		internal PItem m_src; internal PFolder m_folder; internal string m_id; internal DateTime m_lmt;
		internal PBag m_props; internal List<PBag> m_att, m_mem;
		internal RDOMail() { }
		internal static RDOMail Create(string cls)
		{
			cls = cls ?? "";
			Func<string, bool> isA = c => cls.Equals(c, StringComparison.OrdinalIgnoreCase) || cls.StartsWith(c + ".", StringComparison.OrdinalIgnoreCase);
			return isA("IPM.Contact") ? new RDOContactItem() : isA("IPM.DistList") ? new RDODistListItem() : isA("IPM.Appointment") ? new RDOAppointmentItem() : isA("IPM.Task") ? new RDOTaskItem() : isA("IPM.Activity") ? new RDOJournalItem() : new RDOMail();
		}
		internal static RDOMail Open(PItem i)
		{
			var m = Create(i.Props.Get("MessageClass"));
			m.m_src = i; m.m_folder = i.Folder; m.m_id = i.EntryID; m.m_lmt = i.Modified;
			m.m_props = new PBag(i.Props); m.m_att = i.Attachments.Select(b => new PBag(b)).ToList(); m.m_mem = i.Members.Select(b => new PBag(b)).ToList();
			return m;
		}
		internal string S([CallerMemberName] string n = null) => m_props.Get(n) ?? "";
		internal void P(string v, [CallerMemberName] string n = null) => m_props.Set(n, v);
		internal DateTime D([CallerMemberName] string n = null) { string v = m_props.Get(n); return v != null ? PConv.ToDate(v) : PConv.None; }
		internal void PD(DateTime d, [CallerMemberName] string n = null) => m_props.Set(n, d.Year >= 4501 || d.Year <= 1601 ? null : PConv.Str(d));
		internal int I([CallerMemberName] string n = null) { int r; return int.TryParse(m_props.Get(n), out r) ? r : 0; }
		internal void PI(int v, [CallerMemberName] string n = null) => m_props.Set(n, v == 0 ? null : v.ToString(CultureInfo.InvariantCulture));

		public string EntryID => m_id;
		public DateTime LastModificationTime => m_lmt;
		public RDOFolder Parent => RDOFolder.Wrap(m_folder);
		public string MessageClass { get => S(); set => P(value); }
		public string Subject { get => S(); set => P(value); }
		public string Body { get => S(); set => P(value); }
		/// <summary>Comma-separated category names.</summary>
		public string Categories { get => S(); set => P(value); }
		public string SenderName { get => S(); set => P(value); }
		public string SenderEmailAddress { get => S(); set => P(value); }
		public string SenderEntryID { get => S(); set => P(value); }
		public string To { get => S(); set => P(value); }
		public string CC { get => S(); set => P(value); }
		public DateTime ReceivedTime { get => D(); set => PD(value); }
		public DateTime SentOn { get => D(); set => PD(value); }
		public DateTime CreationTime { get => D(); set => PD(value); }
		public int InternetCodepage { get => I(); set => PI(value); }
		public int Sensitivity { get => I(); set => PI(value); }
		public RDOAttachments Attachments => new RDOAttachments(this);
		public object get_Fields(object PropTag) => PConv.Key(PropTag, out _) == "LastModificationTime" ? m_lmt : PConv.GetField(m_props, PropTag);
		public void set_Fields(object PropTag, object Value) { if (PConv.Key(PropTag, out _) != "LastModificationTime") PConv.SetField(m_props, PropTag, Value); }

		PProfile Profile => m_folder.Store.Profile;
		void CheckStored() { if (m_src == null || m_src.Folder == null) throw PConv.Err(PConv.E_OBJECT_DELETED, "The item is not in the store"); }
		/// <summary>Commits the working copy to the store (LastModificationTime = now) and writes the profile file.</summary>
		public void Save()
		{
			// In this stub every Save rewrites the entire profile file, not only this item, and
			// sets LastModificationTime to local time with an Unspecified kind.
			if (m_src == null) { m_src = new PItem { EntryID = m_id, Folder = m_folder }; m_folder.Items.Add(m_src); }
			CheckStored();
			m_src.Props = new PBag(m_props); m_src.Attachments = m_att.Select(b => new PBag(b)).ToList(); m_src.Members = m_mem.Select(b => new PBag(b)).ToList();
			m_lmt = m_src.Modified = PConv.Now();
			Profile.Write();
		}
		/// <summary>Removes the item (DeleteFlags 1 = redDeleteFlags.dfMoveToDeletedItems moves it to Deleted Items) and writes the file.</summary>
		public void Delete(object DeleteFlags = null)
		{
			if (m_src == null) return;
			CheckStored();
			var del = m_folder.Store.Special(rdoDefaultFolders.olFolderDeletedItems);
			if (PConv.Has(DeleteFlags) && Convert.ToInt32(DeleteFlags) == (int)redDeleteFlags.dfMoveToDeletedItems && del != null && del != m_folder) { Move_(del); return; }
			m_folder.Items.Remove(m_src); m_src.Folder = null;
			Profile.Write();
		}
		/// <summary>Moves the stored item to DestFolder, writes the file and returns the moved item.</summary>
		public RDOMail Move(RDOFolder DestFolder) { CheckStored(); Move_(DestFolder.m_f); return Open(m_src); }
		void Move_(PFolder dest)
		{
			var old = Profile;
			m_folder.Items.Remove(m_src); dest.Items.Add(m_src); m_src.Folder = m_folder = dest;
			old.Write(); if (Profile != old) Profile.Write();
		}
		/// <summary>Shows a plain window listing the item's properties (modal when Modal is true).</summary>
		public void Display(object Modal = null, object ParentWnd = null)
		{
			var f = new Form { Text = Subject != "" ? Subject : (S("FirstName") + " " + S("LastName")).Trim(), Size = new System.Drawing.Size(520, 560), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false };
			var lv = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true };
			lv.Columns.Add("Property", 190); lv.Columns.Add("Value", 300);
			lv.Items.Add(new ListViewItem(new[] { "EntryID", m_id })); lv.Items.Add(new ListViewItem(new[] { "LastModificationTime", m_lmt.ToString() }));
			foreach (var kv in m_props.OrderBy(x => x.Key)) lv.Items.Add(new ListViewItem(new[] { kv.Key, kv.Value.Replace("\r", "").Replace("\n", " | ") }));
			foreach (var a in m_att) lv.Items.Add(new ListViewItem(new[] { "Attachment", a.Get("DisplayName") ?? a.Get("FileName") }));
			foreach (var a in m_mem) lv.Items.Add(new ListViewItem(new[] { "Member", a.Get("Name") + " <" + a.Get("Address") + ">" }));
			var btn = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
			f.Controls.Add(lv); f.Controls.Add(btn); f.AcceptButton = f.CancelButton = btn;
			Control owner = null;
			try { if (PConv.Has(ParentWnd)) owner = Control.FromHandle(ParentWnd is IntPtr h ? h : new IntPtr(Convert.ToInt64(ParentWnd))); } catch (Exception) { }
			if (PConv.Has(Modal) && Convert.ToBoolean(Modal)) using (f) f.ShowDialog(owner?.FindForm());
			else f.Show(owner?.FindForm());
		}
	}

	public class RDOContactItem : RDOMail
	{
		internal RDOContactItem() { }
		public string FirstName { get => S(); set => P(value); }
		public string LastName { get => S(); set => P(value); }
		public string MiddleName { get => S(); set => P(value); }
		public string FullName { get => S(); set => P(value); }
		public string CompanyName { get => S(); set => P(value); }
		public string Suffix { get => S(); set => P(value); }
		public string Title { get => S(); set => P(value); }
		public string NickName { get => S(); set => P(value); }
		public string Initials { get => S(); set => P(value); }
		public string IMAddress { get => S(); set => P(value); }
		public string CustomerID { get => S(); set => P(value); }
		public string GovernmentIDNumber { get => S(); set => P(value); }
		public string Department { get => S(); set => P(value); }
		public string OfficeLocation { get => S(); set => P(value); }
		public string AssistantName { get => S(); set => P(value); }
		public string JobTitle { get => S(); set => P(value); }
		public string ManagerName { get => S(); set => P(value); }
		public string Profession { get => S(); set => P(value); }
		public string Spouse { get => S(); set => P(value); }
		public string BusinessHomePage { get => S(); set => P(value); }
		public string PersonalHomePage { get => S(); set => P(value); }
		public string Children { get => S(); set => P(value); }
		public string ComputerNetworkName { get => S(); set => P(value); }
		public string FileAs { get => S(); set => P(value); }
		public string FTPSite { get => S(); set => P(value); }
		public string Hobby { get => S(); set => P(value); }
		public string InternetFreeBusyAddress { get => S(); set => P(value); }
		public string Language { get => S(); set => P(value); }
		public string OrganizationalIDNumber { get => S(); set => P(value); }
		public string Account { get => S(); set => P(value); }
		public string User1 { get => S(); set => P(value); }
		public string User2 { get => S(); set => P(value); }
		public string User3 { get => S(); set => P(value); }
		public string User4 { get => S(); set => P(value); }
		/// <summary>Unset: 4501-01-01 (get_Fields returns null). Setting 4501-01-01 clears it.</summary>
		public DateTime Birthday { get => D(); set => PD(value); }
		public DateTime Anniversary { get => D(); set => PD(value); }
		public rdoGender Gender { get => (rdoGender)I(); set => PI((int)value); }

		public string Email1Address { get => S(); set => P(value); }
		public string Email1AddressType { get => S(); set => P(value); }
		public string Email1DisplayName { get => S(); set => P(value); }
		public string Email1EntryID { get => S(); set => P(value); }
		public string Email2Address { get => S(); set => P(value); }
		public string Email2AddressType { get => S(); set => P(value); }
		public string Email2DisplayName { get => S(); set => P(value); }
		public string Email2EntryID { get => S(); set => P(value); }
		public string Email3Address { get => S(); set => P(value); }
		public string Email3AddressType { get => S(); set => P(value); }
		public string Email3DisplayName { get => S(); set => P(value); }
		public string Email3EntryID { get => S(); set => P(value); }

		public string AssistantTelephoneNumber { get => S(); set => P(value); }
		public string BusinessFaxNumber { get => S(); set => P(value); }
		public string BusinessTelephoneNumber { get => S(); set => P(value); }
		public string Business2TelephoneNumber { get => S(); set => P(value); }
		public string CallbackTelephoneNumber { get => S(); set => P(value); }
		public string CarTelephoneNumber { get => S(); set => P(value); }
		public string CompanyMainTelephoneNumber { get => S(); set => P(value); }
		public string HomeFaxNumber { get => S(); set => P(value); }
		public string HomeTelephoneNumber { get => S(); set => P(value); }
		public string Home2TelephoneNumber { get => S(); set => P(value); }
		public string ISDNNumber { get => S(); set => P(value); }
		public string MobileTelephoneNumber { get => S(); set => P(value); }
		public string OtherFaxNumber { get => S(); set => P(value); }
		public string OtherTelephoneNumber { get => S(); set => P(value); }
		public string PagerNumber { get => S(); set => P(value); }
		public string PrimaryTelephoneNumber { get => S(); set => P(value); }
		public string RadioTelephoneNumber { get => S(); set => P(value); }
		public string TelexNumber { get => S(); set => P(value); }
		public string TTYTDDTelephoneNumber { get => S(); set => P(value); }

		public string BusinessAddressStreet { get => S(); set => P(value); }
		public string BusinessAddressCity { get => S(); set => P(value); }
		public string BusinessAddressState { get => S(); set => P(value); }
		public string BusinessAddressPostalCode { get => S(); set => P(value); }
		public string BusinessAddressCountry { get => S(); set => P(value); }
		public string BusinessAddressPostOfficeBox { get => S(); set => P(value); }
		public string HomeAddressStreet { get => S(); set => P(value); }
		public string HomeAddressCity { get => S(); set => P(value); }
		public string HomeAddressState { get => S(); set => P(value); }
		public string HomeAddressPostalCode { get => S(); set => P(value); }
		public string HomeAddressCountry { get => S(); set => P(value); }
		public string HomeAddressPostOfficeBox { get => S(); set => P(value); }
		public string OtherAddressStreet { get => S(); set => P(value); }
		public string OtherAddressCity { get => S(); set => P(value); }
		public string OtherAddressState { get => S(); set => P(value); }
		public string OtherAddressPostalCode { get => S(); set => P(value); }
		public string OtherAddressCountry { get => S(); set => P(value); }
		public string OtherAddressPostOfficeBox { get => S(); set => P(value); }
		/// <summary>Full address text; when not set, composed from the parts.</summary>
		public string BusinessAddress { get => Full("Business"); set => P(value); }
		public string HomeAddress { get => Full("Home"); set => P(value); }
		public string OtherAddress { get => Full("Other"); set => P(value); }
		string Full(string k)
		{
			string v = m_props.Get(k + "Address");
			if (v != null) return v;
			Func<string, string> g = x => m_props.Get(k + "Address" + x) ?? "";
			var lines = new[] { g("Street"), g("PostOfficeBox"), string.Join(" ", new[] { g("City"), g("State"), g("PostalCode") }.Where(x => x != "")), g("Country") };
			return string.Join("\r\n", lines.Where(x => x != ""));
		}
	}

	public class RDOAppointmentItem : RDOMail
	{
		internal RDOAppointmentItem() { }
		public DateTime Start { get => D(); set => PD(value); }
		public DateTime End { get => D(); set => PD(value); }
		public string Location { get => S(); set => P(value); }
	}
	public class RDOTaskItem : RDOMail
	{
		internal RDOTaskItem() { }
		public DateTime StartDate { get => D(); set => PD(value); }
		public DateTime DueDate { get => D(); set => PD(value); }
	}

	public class RDOJournalItem : RDOMail
	{
		internal RDOJournalItem() { }
		public DateTime Start { get => D(); set => PD(value); }
		public DateTime End { get => D(); set => PD(value); }
		/// <summary>Journal entry type, e.g. "Phone call".</summary>
		public string Type { get => S(); set => P(value); }
	}

	/// <summary>Distribution list; members are kept on the item (saved with Save()).</summary>
	public class RDODistListItem : RDOMail
	{
		internal RDODistListItem() { }
		public string DLName { get => Subject; set => Subject = value; }
		public int MemberCount => m_mem.Count;
		public RDOAddressEntries Members => new RDOAddressEntries(m_mem);
		public RDOAddressEntry GetMember(int Index) => new RDOAddressEntry(m_mem[Index - 1]);
		/// <summary>Adds a member: an e-mail address string or an RDOAddressEntry.</summary>
		public void AddMember(object Member)
		{
			var e = Member as RDOAddressEntry;
			if (e != null) AddMemberEx(e.Name, e.Address, e.Type); else AddMemberEx(null, Convert.ToString(Member), "SMTP");
		}
		public void AddMemberEx(string Name, string Address, string AddressType = "SMTP")
		{
			var b = new PBag(); b.Set("Name", string.IsNullOrEmpty(Name) ? Address : Name); b.Set("Address", Address); b.Set("AddressType", AddressType ?? "SMTP");
			m_mem.Add(b);
		}
		/// <summary>Removes one member: by 1-based index, by RDOAddressEntry (that entry), or the first one with the given address.</summary>
		public void RemoveMember(object Member)
		{
			var e = Member as RDOAddressEntry;
			if (e != null) { if (!m_mem.Remove(e.m_b)) m_mem.Remove(m_mem.FirstOrDefault(b => string.Equals(b.Get("Address"), e.Address, StringComparison.OrdinalIgnoreCase))); }
			else if (Member is string s) m_mem.Remove(m_mem.FirstOrDefault(b => string.Equals(b.Get("Address"), s, StringComparison.OrdinalIgnoreCase)));
			else m_mem.RemoveAt(Convert.ToInt32(Member) - 1);
		}
	}

	public class RDOAddressEntry
	{
		internal readonly PBag m_b;
		internal RDOAddressEntry(PBag b) { m_b = b; }
		public string Name => m_b.Get("Name") ?? "";
		public string Address => m_b.Get("Address") ?? "";
		public string Type => m_b.Get("AddressType") ?? "SMTP";
		public string EntryID => m_b.Get("EntryID") ?? "";
		public string SMTPAddress => m_b.Get("SMTPAddress") ?? (Type.Equals("SMTP", StringComparison.OrdinalIgnoreCase) || Address.Contains("@") ? Address : "");
	}
	public class RDOAddressEntries : IEnumerable<RDOAddressEntry>
	{
		readonly List<PBag> m_list;
		internal RDOAddressEntries(List<PBag> list) { m_list = list; }
		public int Count => m_list.Count;
		public RDOAddressEntry Item(object Index) => new RDOAddressEntry(m_list[Convert.ToInt32(Index) - 1]);
		[IndexerName("Default")] public RDOAddressEntry this[object Index] => Item(Index);
		public IEnumerator<RDOAddressEntry> GetEnumerator() => m_list.ToList().Select(b => new RDOAddressEntry(b)).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	// ---- attachments (kept on the item, saved with Save()) ----
	public class RDOAttachments : IEnumerable<RDOAttachment>
	{
		readonly RDOMail m;
		internal RDOAttachments(RDOMail mail) { m = mail; }
		public int Count => m.m_att.Count;
		public RDOAttachment Item(object Index) => new RDOAttachment(m, m.m_att[Convert.ToInt32(Index) - 1]);
		[IndexerName("Default")] public RDOAttachment this[object Index] => Item(Index);
		/// <summary>Source: a file path or an RDOAttachment to copy.</summary>
		public RDOAttachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
		{
			PBag b;
			if (Source is RDOAttachment a) b = new PBag(a.m_b);
			else { string path = Convert.ToString(Source); b = new PBag { ["FileName"] = Path.GetFileName(path), ["Data"] = Convert.ToBase64String(File.ReadAllBytes(path)) }; }
			if (DisplayName is string dn && dn != "") b["DisplayName"] = dn;
			m.m_att.Add(b);
			return new RDOAttachment(m, b);
		}
		public void Remove(object Index) => m.m_att.RemoveAt(Convert.ToInt32(Index) - 1);
		public IEnumerator<RDOAttachment> GetEnumerator() => m.m_att.ToList().Select(b => new RDOAttachment(m, b)).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
	public class RDOAttachment
	{
		readonly RDOMail m; internal readonly PBag m_b;
		internal RDOAttachment(RDOMail mail, PBag b) { m = mail; m_b = b; }
		public string FileName { get => m_b.Get("FileName") ?? ""; set => m_b.Set("FileName", value); }
		public string DisplayName { get => m_b.Get("DisplayName") ?? FileName; set => m_b.Set("DisplayName", value); }
		public byte[] Data => Convert.FromBase64String(m_b.Get("Data") ?? "");
		public int Size => Data.Length;
		/// <summary>1 = olByValue.</summary>
		public int Type => 1;
		public void SaveAsFile(string Path) => File.WriteAllBytes(Path, Data);
		public void Delete() => m.m_att.Remove(m_b);
		public object get_Fields(object PropTag) => PConv.GetField(m_b, PropTag);
		public void set_Fields(object PropTag, object Value) => PConv.SetField(m_b, PropTag, Value);
	}
}
