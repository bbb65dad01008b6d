/*
 * Copies a contact's fields, address blocks and photo out of a Redemption contact item into plain
 * objects, so groups of similar contacts can be shown, counted and merged in memory. Load restores
 * the item's codepage when it finishes, calls LoadPhoto, and finally sets FilledProps from
 * DebugCountFilledProps. PreviewContactList holds one group by reference, with indices for the
 * merge target and for the contact the search started from. GetMergeOrderList builds a new list
 * over the same objects, with the target first. Clone gives the merge step a copy it can change
 * without altering the listed contact.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Redemption;

namespace DuplicateRemover
{
	/// <summary>
	/// In-memory copy of a contact's displayed fields; the similar-contacts dialog lists these and
	/// merges them (MergeDR.MergeSimilarsPreview) without touching the stored items.
	/// </summary>
	internal class PreviewContact
	{
		/// <summary>
		/// Prefix for log entries written by LoadPhoto.
		/// </summary>
		private const string dbgMODULENAME = "PreviewContact";
		/// <summary>
		/// Property tag read from each attachment; LoadPhoto accepts an attachment only when this
		/// field holds boolean true.
		/// </summary>
		private const int PR_ATTACHMENT_CONTACTPHOTO = 0x7FFF000B;

		internal class TAddress
		{
			public string Street { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string PostalCode { get; set; }
			public string Country { get; set; }
			public string PostOfficeBox { get; set; }
			public string FullAddress { get; set; }

			public TAddress() { }
			/// <summary>
			/// A memberwise copy is independent here because every member is an immutable string.
			/// </summary>
			public TAddress Clone() { return (TAddress)MemberwiseClone(); }
			/// <summary>
			/// Whitespace-only parts count as empty; DebugCountFilledProps counts a whole non-empty
			/// address as one filled field.
			/// </summary>
			public bool IsEmpty()
			{
				return string.IsNullOrWhiteSpace(Street) && string.IsNullOrWhiteSpace(City) && string.IsNullOrWhiteSpace(State) && string.IsNullOrWhiteSpace(PostalCode)
					&& string.IsNullOrWhiteSpace(Country) && string.IsNullOrWhiteSpace(PostOfficeBox) && string.IsNullOrWhiteSpace(FullAddress);
			}
		}

		public string EntryID { get; set; }
		public string StoreID { get; set; }

		public string Title { get; set; }
		public string FirstName { get; set; }
		public string MiddleName { get; set; }
		public string LastName { get; set; }
		public string Suffix { get; set; }
		public string CompanyName { get; set; }
		public string Department { get; set; }
		public string JobTitle { get; set; }
		public string BusinessHomePage { get; set; }

		public string Email1Address { get; set; }
		public string Email1AddressType { get; set; }
		public string Email1DisplayName { get; set; }
		public string Email1EntryID { get; set; }
		public string Email2Address { get; set; }
		public string Email2AddressType { get; set; }
		public string Email2DisplayName { get; set; }
		public string Email2EntryID { get; set; }
		public string Email3Address { get; set; }
		public string Email3AddressType { get; set; }
		public string Email3DisplayName { get; set; }
		public string Email3EntryID { get; set; }

		public string AssistantTelephoneNumber { get; set; }
		public string BusinessTelephoneNumber { get; set; }
		public string Business2TelephoneNumber { get; set; }
		public string BusinessFaxNumber { get; set; }
		public string CallbackTelephoneNumber { get; set; }
		public string CarTelephoneNumber { get; set; }
		public string CompanyMainTelephoneNumber { get; set; }
		public string HomeTelephoneNumber { get; set; }
		public string Home2TelephoneNumber { get; set; }
		public string HomeFaxNumber { get; set; }
		public string ISDNNumber { get; set; }
		public string MobileTelephoneNumber { get; set; }
		public string OtherTelephoneNumber { get; set; }
		public string OtherFaxNumber { get; set; }
		public string PagerNumber { get; set; }
		public string PrimaryTelephoneNumber { get; set; }
		public string RadioTelephoneNumber { get; set; }
		public string TelexNumber { get; set; }
		public string TTYTDDTelephoneNumber { get; set; }

		// Never null: the merge code reads the address objects without a check.
		private TAddress m_oBusinessAddress = new TAddress(), m_oHomeAddress = new TAddress(), m_oOtherAddress = new TAddress();
		/// <summary>
		/// A null assignment is replaced with a fresh empty address, which keeps the never-null
		/// rule for the backing fields.
		/// </summary>
		public TAddress BusinessAddress { get { return m_oBusinessAddress; } set { m_oBusinessAddress = value ?? new TAddress(); } }
		public TAddress HomeAddress { get { return m_oHomeAddress; } set { m_oHomeAddress = value ?? new TAddress(); } }
		public TAddress OtherAddress { get { return m_oOtherAddress; } set { m_oOtherAddress = value ?? new TAddress(); } }

		public Bitmap Photo { get; set; }

		// List state used by the similar-contacts dialog.
		public bool Selected { get; set; }
		/// <summary>
		/// A stored number; it changes only when DebugCountFilledProps is called again and its
		/// result assigned.
		/// </summary>
		public int FilledProps { get; set; }
		public string SimilarReasonLog { get; set; }
		public string SimilarReasonFields { get; set; }

		public PreviewContact(string EntryID, string StoreID)
		{
			this.EntryID = EntryID;
			this.StoreID = StoreID;
		}

		/// <summary>
		/// Copy deep enough that merging into the copy leaves this contact unchanged.
		/// </summary>
		public PreviewContact Clone()
		{
			// The memberwise copy would share the address objects and the Bitmap with this
			// contact, so the next lines replace them with copies.
			PreviewContact o = (PreviewContact)MemberwiseClone();
			o.m_oBusinessAddress = m_oBusinessAddress.Clone();
			o.m_oHomeAddress = m_oHomeAddress.Clone();
			o.m_oOtherAddress = m_oOtherAddress.Clone();
			// The copy gets its own Bitmap, so changing or disposing one contact's photo leaves
			// the other's alone.
			o.Photo = (Photo != null) ? (Bitmap)Photo.Clone() : null;
			return o;
		}

		/// <summary>
		/// Number of filled fields (strings, addresses, photo); the list shows it as the contact's weight.
		/// </summary>
		public int DebugCountFilledProps()
		{
			int n = 0;
			// Only this class's public properties are reflected; bool, int, TAddress and Bitmap
			// properties fail the string test and are skipped. Addresses and the photo are counted
			// separately below. Example: FirstName, LastName, Email1Address and Email1AddressType
			// filled, plus a home city, gives 3 strings and 1 address, so 4.
			foreach (System.Reflection.PropertyInfo pi in typeof(PreviewContact).GetProperties())
			{
				// Identity fields, the similarity reasons and the per-email type, display name and
				// entry ID are skipped, so each email adds at most one to the count.
				if (pi.PropertyType != typeof(string) || pi.Name == "EntryID" || pi.Name == "StoreID" || pi.Name.StartsWith("SimilarReason")
					|| pi.Name.EndsWith("AddressType") || pi.Name.EndsWith("DisplayName") || (pi.Name.StartsWith("Email") && pi.Name.EndsWith("EntryID"))) continue;
				if (!string.IsNullOrWhiteSpace((string)pi.GetValue(this, null))) n++;
			}
			if (!BusinessAddress.IsEmpty()) n++;
			if (!HomeAddress.IsEmpty()) n++;
			if (!OtherAddress.IsEmpty()) n++;
			if (Photo != null) n++;
			return n;
		}

		/// <summary>
		/// Reads a stored contact into a new preview (FilledProps is set, Selected stays false).
		/// </summary>
		public static PreviewContact Load(RDOContactItem c, string sStoreID)
		{
			PreviewContact o = new PreviewContact(c.EntryID, sStoreID);
			// The value is saved so the finally block can put it back.
			int nCP = c.InternetCodepage;
			c.InternetCodepage = 0;     // as ContactBase: avoids exceptions on codepage conversion
			try
			{
				o.Title = c.Title; o.FirstName = c.FirstName; o.MiddleName = c.MiddleName; o.LastName = c.LastName; o.Suffix = c.Suffix;
				o.CompanyName = c.CompanyName; o.Department = c.Department; o.JobTitle = c.JobTitle; o.BusinessHomePage = c.BusinessHomePage;
				o.Email1Address = c.Email1Address; o.Email1AddressType = c.Email1AddressType; o.Email1DisplayName = c.Email1DisplayName; o.Email1EntryID = c.Email1EntryID;
				o.Email2Address = c.Email2Address; o.Email2AddressType = c.Email2AddressType; o.Email2DisplayName = c.Email2DisplayName; o.Email2EntryID = c.Email2EntryID;
				o.Email3Address = c.Email3Address; o.Email3AddressType = c.Email3AddressType; o.Email3DisplayName = c.Email3DisplayName; o.Email3EntryID = c.Email3EntryID;
				o.AssistantTelephoneNumber = c.AssistantTelephoneNumber; o.BusinessTelephoneNumber = c.BusinessTelephoneNumber;
				o.Business2TelephoneNumber = c.Business2TelephoneNumber; o.BusinessFaxNumber = c.BusinessFaxNumber;
				o.CallbackTelephoneNumber = c.CallbackTelephoneNumber; o.CarTelephoneNumber = c.CarTelephoneNumber;
				o.CompanyMainTelephoneNumber = c.CompanyMainTelephoneNumber; o.HomeTelephoneNumber = c.HomeTelephoneNumber;
				o.Home2TelephoneNumber = c.Home2TelephoneNumber; o.HomeFaxNumber = c.HomeFaxNumber; o.ISDNNumber = c.ISDNNumber;
				o.MobileTelephoneNumber = c.MobileTelephoneNumber; o.OtherTelephoneNumber = c.OtherTelephoneNumber; o.OtherFaxNumber = c.OtherFaxNumber;
				o.PagerNumber = c.PagerNumber; o.PrimaryTelephoneNumber = c.PrimaryTelephoneNumber; o.RadioTelephoneNumber = c.RadioTelephoneNumber;
				o.TelexNumber = c.TelexNumber; o.TTYTDDTelephoneNumber = c.TTYTDDTelephoneNumber;
				o.BusinessAddress = new TAddress { Street = c.BusinessAddressStreet, City = c.BusinessAddressCity, State = c.BusinessAddressState, PostalCode = c.BusinessAddressPostalCode,
					Country = c.BusinessAddressCountry, PostOfficeBox = c.BusinessAddressPostOfficeBox, FullAddress = c.BusinessAddress };
				o.HomeAddress = new TAddress { Street = c.HomeAddressStreet, City = c.HomeAddressCity, State = c.HomeAddressState, PostalCode = c.HomeAddressPostalCode,
					Country = c.HomeAddressCountry, PostOfficeBox = c.HomeAddressPostOfficeBox, FullAddress = c.HomeAddress };
				o.OtherAddress = new TAddress { Street = c.OtherAddressStreet, City = c.OtherAddressCity, State = c.OtherAddressState, PostalCode = c.OtherAddressPostalCode,
					Country = c.OtherAddressCountry, PostOfficeBox = c.OtherAddressPostOfficeBox, FullAddress = c.OtherAddress };
				// Stays inside the try so the codepage is restored after the photo is read too.
				o.Photo = LoadPhoto(c);
			}
			finally
			{
				// Runs even when a getter throws; the exception still reaches the caller.
				c.InternetCodepage = nCP;
			}
			// Counted only after every field is assigned, so the weight covers the whole contact.
			o.FilledProps = o.DebugCountFilledProps();
			return o;
		}

		/// <summary>
		/// The contact photo is the attachment flagged PR_ATTACHMENT_CONTACTPHOTO; null if none or unreadable.
		/// </summary>
		private static Bitmap LoadPhoto(RDOMail c)
		{
			string sTmp = null;
			try
			{
				RDOAttachments atts = c.Attachments;
				if (atts == null) return null;
				// Redemption collections are 1-based, so the loop runs from 1 to Count inclusive.
				for (int i = 1; i <= atts.Count; i++)
				{
					RDOAttachment att = atts.Item(i);
					object v = att.get_Fields(PR_ATTACHMENT_CONTACTPHOTO);
					// A missing or non-boolean field value also skips the attachment.
					if (!(v is bool) || !(bool)v) continue;
					// A unique name per call keeps concurrent loads from writing the same file.
					sTmp = Path.Combine(Path.GetTempPath(), "drphoto_" + Guid.NewGuid().ToString("N") + ".tmp");
					att.SaveAsFile(sTmp);
					// The bytes are read fully, and the image is copied into a new Bitmap. Neither
					// the stream nor the temp file has to outlive this call, so both can be
					// released. The first flagged attachment wins, and the finally block still
					// removes the file.
					using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(sTmp)))
					using (Image img = Image.FromStream(ms))
						return new Bitmap(img);
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged and the method returns null, so a bad photo never stops
				// Load.
				Globals.Log.Error(dbgMODULENAME + ".LoadPhoto", ex);
			}
			finally
			{
				// sTmp is set only once a flagged attachment is found; deletion errors are
				// swallowed.
				if (sTmp != null) try { File.Delete(sTmp); } catch { }
			}
			return null;
		}
	}

	/// <summary>
	/// One group of similar contacts: the contact the search started from, its candidates, the
	/// chosen original (merge target) and the selection.
	/// </summary>
	internal class PreviewContactList : IEnumerable<PreviewContact>
	{
		/// <summary>
		/// OriginalIndex and SearchByIndex are positions in this list.
		/// </summary>
		private readonly List<PreviewContact> m_lst = new List<PreviewContact>();

		/// <summary>-1 = no original (merge target) chosen.</summary>
		public int OriginalIndex { get; set; } = -1;
		/// <summary>Index of the contact the search started from (-1 = none).</summary>
		public int SearchByIndex { get; set; } = -1;

		public int Count { get { return m_lst.Count; } }
		public PreviewContact this[int index] { get { return m_lst[index]; } }

		/// <summary>
		/// Counts only Selected; the original is not counted unless it is selected too.
		/// </summary>
		public int CountSel
		{
			get { int n = 0; foreach (PreviewContact o in m_lst) if (o.Selected) n++; return n; }
		}

		public PreviewContact Original
		{
			// An index of -1 or one outside the list yields null rather than an exception.
			get { return (OriginalIndex >= 0 && OriginalIndex < m_lst.Count) ? m_lst[OriginalIndex] : null; }
		}

		public void AddItem(PreviewContact o) { m_lst.Add(o); }

		public void AddSearchByItem(PreviewContact o)
		{
			m_lst.Add(o);
			// Only one search contact is tracked; a later call moves the index to the newest item.
			SearchByIndex = m_lst.Count - 1;
		}

		public int IndexOf(PreviewContact o) { return m_lst.IndexOf(o); }

		public void Clear()
		{
			m_lst.Clear();
			// The indices are reset so they never point into an empty list.
			OriginalIndex = -1;
			SearchByIndex = -1;
		}

		/// <summary>
		/// The original first (OriginalIndex 0), then the other selected contacts in list order.
		/// Without an original, the first selected contact is the target.
		/// </summary>
		public PreviewContactList GetMergeOrderList()
		{
			// The new list holds the same PreviewContact objects, not clones, so changes through
			// either list show in both.
			PreviewContactList l = new PreviewContactList();
			PreviewContact oOrig = Original;
			if (oOrig != null) l.m_lst.Add(oOrig);
			foreach (PreviewContact o in m_lst)
				if (o.Selected && o != oOrig) l.m_lst.Add(o);
			// Example: [A,B,C,D] with OriginalIndex 2 and B, D selected gives [C,B,D] with target
			// C. With no original, the same selection gives [B,D] with target B. An empty result
			// keeps -1.
			if (l.m_lst.Count > 0) l.OriginalIndex = 0;
			// The search contact's new position is looked up, and becomes -1 when it is neither
			// selected nor the original.
			if (SearchByIndex >= 0 && SearchByIndex < m_lst.Count) l.SearchByIndex = l.m_lst.IndexOf(m_lst[SearchByIndex]);
			return l;
		}

		/// <summary>
		/// Enumerates in stored list order.
		/// </summary>
		public IEnumerator<PreviewContact> GetEnumerator() { return m_lst.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return m_lst.GetEnumerator(); }
	}
}
