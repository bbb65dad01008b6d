using System;
using System.Collections.Generic;
using System.Reflection;
using Redemption;

namespace DuplicateRemover
{
	/// <summary>Kind of a junk contact: what little it holds. NotJunk = a contact worth keeping.</summary>
	internal enum EJunkContactType
	{
		NotJunk,
		NameOnly,
		PhoneOnly,
		EmailOnly,
		OnlyOneOtherField,
		OtherPossibleJunk,
		EmptyJunk,
	}

	/// <summary>
	/// A contact found by the junk search (Wizard.JC), with the five values CtlEditJunks shows and
	/// edits. Dirty = edited (JC.SaveDirty writes the five values back); Processed = saved or deleted.
	/// </summary>
	internal class JunkContact
	{
		private const string dbgMODULENAME = "JunkContact";

		/// <summary>Phone properties, in the order the first filled one is shown (and a new one is written).</summary>
		internal static readonly string[] PhoneProps = {
			"MobileTelephoneNumber", "BusinessTelephoneNumber", "HomeTelephoneNumber", "PrimaryTelephoneNumber",
			"Business2TelephoneNumber", "Home2TelephoneNumber", "CompanyMainTelephoneNumber", "OtherTelephoneNumber",
			"CarTelephoneNumber", "AssistantTelephoneNumber", "CallbackTelephoneNumber", "PagerNumber", "RadioTelephoneNumber",
			"ISDNNumber", "TelexNumber", "TTYTDDTelephoneNumber", "BusinessFaxNumber", "HomeFaxNumber", "OtherFaxNumber" };
		private static readonly string[] NameProps = { "FirstName", "MiddleName", "LastName", "FullName", "NickName", "Title", "Suffix" };
		private static readonly string[] EmailProps = { "Email1Address", "Email2Address", "Email3Address" };
		/// <summary>Other fields that make a contact worth something (each counts once).</summary>
		private static readonly string[] OtherProps = {
			"CompanyName", "Department", "JobTitle", "OfficeLocation", "Profession", "AssistantName", "ManagerName", "Spouse",
			"Children", "Hobby", "BusinessHomePage", "PersonalHomePage", "IMAddress", "CustomerID", "GovernmentIDNumber",
			"OrganizationalIDNumber", "ComputerNetworkName", "FTPSite", "User1", "User2", "User3", "User4", "Body",
			"BusinessAddress", "HomeAddress", "OtherAddress" };
		private static readonly string[] AddressProps = { "BusinessAddress", "HomeAddress", "OtherAddress" };

		public string EntryID;
		public string StoreID;
		public EJunkContactType JunkType;
		public bool Marked4Delete;
		public bool Processed;
		public bool Dirty;

		public string FirstName;
		public string LastName;
		public string Email;
		public string Company;
		public string Phone;

		/// <summary>Where Email and Phone were read from (so SaveDirty writes them back there).</summary>
		internal string EmailProp = "Email1Address";
		internal string PhoneProp = PhoneProps[0];

		public JunkContact(string sEntryID, string sStoreID, EJunkContactType nType)
		{
			EntryID = sEntryID;
			StoreID = sStoreID;
			JunkType = nType;
		}

		#region Rules
		internal static string GetString(RDOContactItem c, string sProp)
		{
			object v = typeof(RDOContactItem).GetProperty(sProp).GetValue(c, null);
			return v == null ? "" : v.ToString().Trim();
		}

		internal static void SetString(RDOContactItem c, string sProp, string sValue)
		{
			typeof(RDOContactItem).GetProperty(sProp).SetValue(c, sValue ?? "", null);
		}

		private static int CountFilled(RDOContactItem c, string[] arProps)
		{
			int n = 0;
			foreach (string s in arProps)
				if (GetString(c, s).Length > 0) n++;
			return n;
		}

		private static bool IsDateSet(DateTime dt)
		{
			return dt.Year > 1601 && dt.Year < 4500;
		}

		/// <summary>
		/// The junk rules. A contact holding nothing is EmptyJunk; only a name, only e-mails or only
		/// phones give NameOnly/EmailOnly/PhoneOnly; a single other field (a company, an address, a
		/// note...) gives OnlyOneOtherField; a contact that can't be reached (no e-mail, phone or
		/// address) is OtherPossibleJunk; everything else (a full contact) is NotJunk.
		/// </summary>
		public static EJunkContactType GetJunkType(RDOContactItem c)
		{
			int cName = CountFilled(c, NameProps);
			int cEmail = CountFilled(c, EmailProps);
			int cPhone = CountFilled(c, PhoneProps);
			int cAddress = CountFilled(c, AddressProps);
			int cOther = CountFilled(c, OtherProps);
			if (IsDateSet(c.Birthday)) cOther++;
			if (IsDateSet(c.Anniversary)) cOther++;

			if (cName == 0 && cEmail == 0 && cPhone == 0 && cOther == 0) return EJunkContactType.EmptyJunk;
			if (cEmail == 0 && cPhone == 0 && cOther == 0) return EJunkContactType.NameOnly;
			if (cName == 0 && cPhone == 0 && cOther == 0) return EJunkContactType.EmailOnly;
			if (cName == 0 && cEmail == 0 && cOther == 0) return EJunkContactType.PhoneOnly;
			if (cName == 0 && cEmail == 0 && cPhone == 0 && cOther == 1) return EJunkContactType.OnlyOneOtherField;
			if (cEmail == 0 && cPhone == 0 && cAddress == 0) return EJunkContactType.OtherPossibleJunk;
			return EJunkContactType.NotJunk;
		}

		/// <summary>A JunkContact for the contact, or null when it is no junk. Sure junk is marked for delete.</summary>
		public static JunkContact Create(RDOContactItem c, string sStoreID)
		{
			EJunkContactType nType = GetJunkType(c);
			if (nType == EJunkContactType.NotJunk) return null;
			JunkContact jc = new JunkContact(c.EntryID, sStoreID, nType);
			jc.Marked4Delete = nType != EJunkContactType.OtherPossibleJunk;
			jc.ReadValues(c);
			return jc;
		}

		internal void ReadValues(RDOContactItem c)
		{
			FirstName = GetString(c, "FirstName");
			LastName = GetString(c, "LastName");
			Company = GetString(c, "CompanyName");
			Email = ""; EmailProp = EmailProps[0];
			foreach (string s in EmailProps)
				if ((Email = GetString(c, s)).Length > 0) { EmailProp = s; break; }
			Phone = ""; PhoneProp = PhoneProps[0];
			foreach (string s in PhoneProps)
				if ((Phone = GetString(c, s)).Length > 0) { PhoneProp = s; break; }
		}

		/// <summary>Writes the five values into the contact (not saved). An e-mail slot gets its type too.</summary>
		internal void WriteValues(RDOContactItem c)
		{
			if (GetString(c, "FirstName") != (FirstName ?? "").Trim()) c.FirstName = FirstName ?? "";
			if (GetString(c, "LastName") != (LastName ?? "").Trim()) c.LastName = LastName ?? "";
			if (GetString(c, "CompanyName") != (Company ?? "").Trim()) c.CompanyName = Company ?? "";
			if (GetString(c, PhoneProp) != (Phone ?? "").Trim()) SetString(c, PhoneProp, Phone);
			if (GetString(c, EmailProp) != (Email ?? "").Trim())
			{
				string sSlot = EmailProp.Substring(0, 6);	// "EmailN"
				SetString(c, sSlot + "EntryID", "");
				SetString(c, EmailProp, Email);
				SetString(c, sSlot + "AddressType", string.IsNullOrEmpty(Email) ? "" : "SMTP");
				SetString(c, sSlot + "DisplayName", "");
			}
		}
		#endregion

		/// <summary>Demo rows for the debug window: one or two of each kind.</summary>
		public static List<JunkContact> Debug_GetDemoList(bool bReadOnly = false)
		{
			List<JunkContact> lst = new List<JunkContact>();
			Func<EJunkContactType, string, string, string, string, string, JunkContact> add = (t, f, l, e, c, p) =>
			{
				JunkContact jc = new JunkContact("DemoJunk" + (lst.Count + 1), "DemoStore", t)
					{ FirstName = f, LastName = l, Email = e, Company = c, Phone = p, Marked4Delete = t != EJunkContactType.OtherPossibleJunk };
				lst.Add(jc);
				return jc;
			};
			add(EJunkContactType.NameOnly, "John", "Smith", "", "", "");
			add(EJunkContactType.NameOnly, "Anna", "", "", "", "");
			add(EJunkContactType.PhoneOnly, "", "", "", "", "+1 555 0100");
			add(EJunkContactType.EmailOnly, "", "", "info@example.com", "", "");
			add(EJunkContactType.EmailOnly, "", "", "j.doe@example.org", "", "");
			add(EJunkContactType.OnlyOneOtherField, "", "", "", "Example Ltd.", "");
			add(EJunkContactType.OtherPossibleJunk, "Peter", "Miller", "", "Contoso", "");
			add(EJunkContactType.EmptyJunk, "", "", "", "", "");
			return lst;
		}
	}
}
