using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Redemption;

namespace DuplicateRemover
{
	/// <summary>
	/// The contact bases of one session (profile): a ContactBase per store, one of them current
	/// (db), kept in one XML file (Filename).
	/// </summary>
	internal class ContactBases
	{
		private const string dbgMODULENAME = "ContactBases";
		private readonly List<ContactBase> m_lst = new List<ContactBase>();

		public string SessionName { get; private set; }
		public string Filename { get; private set; }
		/// <summary>The current base (the default store's after EnsureAllDB, unless SetCurrentDB chose another).</summary>
		public ContactBase db { get; private set; }
		public int Count { get { return m_lst.Count; } }

		public ContactBases(string sSessionName, string sFilename)
		{
			SessionName = sSessionName;
			Filename = sFilename;
		}

		public ContactBase Item(int index)
		{
			return m_lst[index];
		}

		private ContactBase Find(string StoreID)
		{
			foreach (ContactBase b in m_lst)
				if (b.StoreID == StoreID) return b;
			return null;
		}

		/// <summary>Adds a base for every store of the session that has none; db defaults to the default store's.</summary>
		public void EnsureAllDB()
		{
			RDOStores oStores = null;
			try
			{
				RDOSession session = Globals.Sessions.GetSession(SessionName, true);
				oStores = session.Stores;
				string sDefault = null;
				try { sDefault = oStores.DefaultStore.EntryID; } catch { }
				for (RDOStore oStore = oStores.GetFirst(); oStore != null; oStore = oStores.GetNext())
				{
					string sID = oStore.EntryID;
					Globals.ReleaseCOM(oStore);
					if (Find(sID) == null) m_lst.Add(new ContactBase(SessionName, sID));
					if (db == null && sID == sDefault) db = Find(sID);
				}
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".EnsureAllDB", ex);
			}
			Globals.ReleaseCOM(oStores);
			if (db == null && m_lst.Count > 0) db = m_lst[0];
		}

		/// <summary>Makes the base of StoreID current (created if missing).</summary>
		public void SetCurrentDB(string StoreID)
		{
			ContactBase b = Find(StoreID);
			if (b == null)
			{
				b = new ContactBase(SessionName, StoreID);
				m_lst.Add(b);
			}
			db = b;
		}

		/// <summary>Replaces the bases by those of the file (if it exists); the current store stays current.</summary>
		public void Load()
		{
			try
			{
				if (!File.Exists(Filename)) return;
				XmlDocument doc = new XmlDocument();
				doc.Load(Filename);
				List<ContactBase> lst = new List<ContactBase>();
				foreach (XmlNode node in doc.DocumentElement.ChildNodes)
				{
					if (node.NodeType != XmlNodeType.Element) continue;
					ContactBase b = new ContactBase(SessionName, "");
					b.Load(node);
					lst.Add(b);
				}
				string sCurrent = db != null ? db.StoreID : null;
				m_lst.Clear();
				m_lst.AddRange(lst);
				db = null;
				if (sCurrent != null) SetCurrentDB(sCurrent);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".Load", ex, Filename);
			}
		}

		public void Save()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
				XmlElement root = doc.CreateElement("ContactBases");
				root.SetAttribute("Session", SessionName ?? "");
				doc.AppendChild(root);
				foreach (ContactBase b in m_lst)
					b.Save(doc, root);
				Directory.CreateDirectory(Path.GetDirectoryName(Filename));
				doc.Save(Filename);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".Save", ex, Filename);
			}
		}

		/// <summary>True when no base holds any data.</summary>
		public bool IsEmpty()
		{
			foreach (ContactBase b in m_lst)
				if (!b.IsEmpty()) return false;
			return true;
		}
	}

	internal static partial class Globals
	{
		/// <summary>The sessions (one per profile name) and their contact bases.</summary>
		internal class CSessions
		{
			private const string dbgMODULENAME = "Sessions";
			private readonly Dictionary<string, RDOSession> m_mapSessions = new Dictionary<string, RDOSession>(StringComparer.OrdinalIgnoreCase);
			private readonly Dictionary<string, ContactBases> m_mapBases = new Dictionary<string, ContactBases>(StringComparer.OrdinalIgnoreCase);

			/// <summary>Registers a session opened by the host, so the bases of its profile use it.</summary>
			public void AddSession(RDOSession session)
			{
				if (session != null) m_mapSessions[session.ProfileName ?? ""] = session;
			}

			/// <summary>
			/// The session of the profile: a registered one (or the wizard's), else with bCreate a
			/// new one logged on to that profile; null when there is none.
			/// </summary>
			public RDOSession GetSession(string sProfileName, bool bCreate)
			{
				sProfileName = sProfileName ?? "";
				RDOSession session;
				if (m_mapSessions.TryGetValue(sProfileName, out session)) return session;
				try
				{
					session = fWizard.fp.RdoSession;
					if (session != null && string.Equals(session.ProfileName, sProfileName, StringComparison.OrdinalIgnoreCase))
					{
						m_mapSessions[sProfileName] = session;
						return session;
					}
					if (!bCreate) return null;
					session = new RDOSession();
					session.Logon(sProfileName);
					m_mapSessions[sProfileName] = session;
					return session;
				}
				catch (Exception ex)
				{
					Globals.Log.Error(dbgMODULENAME + ".GetSession", ex, sProfileName);
					return null;
				}
			}

			/// <summary>The contact bases of the profile; with bCreate created (and loaded from their file) when missing.</summary>
			public ContactBases GetBases(string sProfileName, bool bCreate)
			{
				sProfileName = sProfileName ?? "";
				ContactBases bases;
				if (m_mapBases.TryGetValue(sProfileName, out bases) || !bCreate) return bases;
				string sName = sProfileName;
				foreach (char ch in Path.GetInvalidFileNameChars()) sName = sName.Replace(ch, '_');
				bases = new ContactBases(sProfileName, Path.Combine(Path.GetDirectoryName(Globals.LogFolder), "ContactBases_" + sName + ".xml"));
				bases.Load();
				m_mapBases[sProfileName] = bases;
				return bases;
			}
		}

		public static readonly CSessions Sessions = new CSessions();
	}
}
