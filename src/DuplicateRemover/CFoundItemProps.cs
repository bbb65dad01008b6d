/*
 * Loads the item properties shown for found items. CreateAndLoad takes the item type, either
 * forced by the caller or read from the item's message class. It builds the plain class for every
 * type except contacts, then calls Load. Each Load opens the item through the shared session by
 * EntryID and StoreID, copies what it needs into plain fields and releases the COM object, so
 * nothing here keeps the item open. The contact class also keeps a display title, a photo preview
 * and an ordered list of filled fields, which GetDisplayProps trims for display.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Redemption;

namespace DuplicateRemover
{
	/// <summary>
	/// Properties of a found item kept for display. CreateAndLoad picks the class by item type.
	/// </summary>
	class CFoundItemProps
	{
		private const string dbgMODULENAME = "CFoundItemProps";

		public rdoItemType ItemType { get; protected set; }
		public string Subject { get; protected set; }

		public static CFoundItemProps CreateAndLoad(string EntryID, string StoreID, rdoItemType? peForceType)
		{
			// A forced type saves opening the item one extra time.
			rdoItemType eType = peForceType ?? GetItemType(EntryID, StoreID);
			// Every non-contact type uses the base class, which reads only the subject.
			CFoundItemProps props = eType == rdoItemType.olContactItem ? new CFoundItemProps4Contact() : new CFoundItemProps();
			props.ItemType = eType;
			// Load's result is not checked, so a failed load still returns the object with empty
			// fields.
			props.Load(EntryID, StoreID);
			return props;
		}

		public static rdoItemType GetItemType(string EntryID, string StoreID)
		{
			RDOMail item = null;
			try
			{
				item = Wizard.fp.RdoSession.GetMessageFromID(EntryID, StoreID);
				return CCompareLib.ItemTypeFromMessageClass(item.MessageClass);
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".GetItemType", ex);
				// An item that cannot be opened is logged and reported as mail, which selects the
				// base class.
				return rdoItemType.olMailItem;
			}
			finally
			{
				Globals.ReleaseCOM(item);
			}
		}

		/// <summary>Re-reads the item (after the user may have edited it). False when it cannot be opened.</summary>
		public virtual bool Load(string EntryID, string StoreID)
		{
			RDOMail item = null;
			try
			{
				// Load may be called again to refresh the values; a failure is logged and gives
				// false.
				item = Wizard.fp.RdoSession.GetMessageFromID(EntryID, StoreID);
				Subject = item.Subject;
				return true;
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".Load", ex);
				return false;
			}
			finally
			{
				Globals.ReleaseCOM(item);
			}
		}
	}

	class CFoundItemProps4Contact : CFoundItemProps
	{
		private const string dbgMODULENAME = "CFoundItemProps4Contact";
		private const int PHOTO_SIZE = 96;

		public class TPropValue
		{
			public string Key;
			public string Value;
			public string ValueNote;
			public bool IsPhone;
			public TPropValue(string Key, string Value, string ValueNote = null, bool IsPhone = false)
			{
				this.Key = Key; this.Value = Value; this.ValueNote = ValueNote; this.IsPhone = IsPhone;
			}
		}

		/// <summary>
		/// Rebuilt on every Load, so reloading does not add entries twice.
		/// </summary>
		private List<TPropValue> m_lstProps = new List<TPropValue>();   // all filled props in display order
		public string DisplayTitle { get; private set; }
		public Bitmap PhotoPreview { get; private set; }

		public CFoundItemProps4Contact()
		{
			ItemType = rdoItemType.olContactItem;
		}

		public List<TPropValue> GetDisplayProps(int cMaxProps, int cMaxPhones, bool bNotes)
		{
			List<TPropValue> lst = new List<TPropValue>();
			int cPhones = 0;
			foreach (TPropValue p in m_lstProps)
			{
				if (lst.Count >= cMaxProps) break;
				// The post-increment counts every phone seen. With cMaxPhones 2 the first two
				// phones pass (cPhones 0 and 1) and later ones are skipped; skipped phones do not
				// use up cMaxProps.
				if (p.IsPhone && cPhones++ >= cMaxPhones) continue;
				// Without notes a copy is returned, so the cached entries keep their notes.
				lst.Add(bNotes ? p : new TPropValue(p.Key, p.Value, null, p.IsPhone));
			}
			return lst;
		}

		public override bool Load(string EntryID, string StoreID)
		{
			RDOContactItem c = null;
			try
			{
				// The cast throws for a non-contact item, and the catch then returns false.
				c = (RDOContactItem)Wizard.fp.RdoSession.GetMessageFromID(EntryID, StoreID);
				Subject = c.Subject;
				m_lstProps = new List<TPropValue>();
				// The title falls back from the name parts to the company, then to the first
				// e-mail plus FileAs. Blank parts are dropped, so the title can end up as "".
				DisplayTitle = Join(" ", c.FirstName, c.MiddleName, c.LastName, c.Suffix);
				if (DisplayTitle.Length == 0) DisplayTitle = Join(" ", c.CompanyName);
				if (DisplayTitle.Length == 0) DisplayTitle = Join(" ", c.Email1Address, c.FileAs);

				// The order of these calls is the display order that GetDisplayProps keeps.
				Add("Contact.CompanyName", c.CompanyName);
				Add("Contact.JobTitle", c.JobTitle);
				Add("Contact.Department", c.Department);
				Add("Contact.OfficeLocation", c.OfficeLocation);
				Add("Contact.AnyEmailAddress", c.Email1Address);
				Add("Contact.AnyEmailAddress", c.Email2Address);
				Add("Contact.AnyEmailAddress", c.Email3Address);
				Add("Contact.AnyPhone", c.MobileTelephoneNumber, "(mobile)", true);
				Add("Contact.AnyPhone", c.BusinessTelephoneNumber, "(business)", true);
				Add("Contact.AnyPhone", c.HomeTelephoneNumber, "(home)", true);
				Add("Contact.AnyPhone", c.PrimaryTelephoneNumber, "(primary)", true);
				Add("Contact.AnyPhone", c.Business2TelephoneNumber, "(business 2)", true);
				Add("Contact.AnyPhone", c.Home2TelephoneNumber, "(home 2)", true);
				Add("Contact.AnyPhone", c.CompanyMainTelephoneNumber, "(company)", true);
				Add("Contact.AnyPhone", c.OtherTelephoneNumber, "(other)", true);
				Add("Contact.AnyPhone", c.BusinessFaxNumber, "(business fax)", true);
				Add("Contact.AnyPhone", c.HomeFaxNumber, "(home fax)", true);
				Add("Contact.AnyPhone", c.OtherFaxNumber, "(other fax)", true);
				Add("Contact.AnyPhone", c.AssistantTelephoneNumber, "(assistant)", true);
				Add("Contact.AnyPhone", c.CallbackTelephoneNumber, "(callback)", true);
				Add("Contact.AnyPhone", c.CarTelephoneNumber, "(car)", true);
				Add("Contact.AnyPhone", c.ISDNNumber, "(ISDN)", true);
				Add("Contact.AnyPhone", c.PagerNumber, "(pager)", true);
				Add("Contact.AnyPhone", c.RadioTelephoneNumber, "(radio)", true);
				Add("Contact.AnyPhone", c.TelexNumber, "(telex)", true);
				Add("Contact.AnyPhone", c.TTYTDDTelephoneNumber, "(TTY/TDD)", true);
				Add("Contact.AnyAddress", OneLine(c.BusinessAddress), "(business)");
				Add("Contact.AnyAddress", OneLine(c.HomeAddress), "(home)");
				Add("Contact.AnyAddress", OneLine(c.OtherAddress), "(other)");
				Add("Contact.Birthday", DateText(c.Birthday), "(birthday)");
				Add("Contact.Anniversary", DateText(c.Anniversary), "(anniversary)");
				Add("Contact.NickName", c.NickName, "(nickname)");
				Add("Contact.IMAddress", c.IMAddress, "(IM)");
				Add("Contact.CustomerID", c.CustomerID, "(customer ID)");
				Add("Contact.GovernmentIDNumber", c.GovernmentIDNumber, "(government ID)");
				// An unspecified gender gives null, which Add skips; every value other than Female
				// reads as Male.
				Add("Contact.Gender", c.Gender == rdoGender.olUnspecified ? null : (c.Gender == rdoGender.olFemale ? "Female" : "Male"), "(gender)");
				Add("Contact.BusinessHomePage", c.BusinessHomePage);
				PhotoPreview = LoadPhoto(c);
				return true;
			}
			catch (Exception ex)
			{
				Globals.Log.Error(dbgMODULENAME + ".Load", ex);
				return false;
			}
			finally
			{
				Globals.ReleaseCOM(c);
			}
		}

		private void Add(string key, string value, string note = null, bool bPhone = false)
		{
			// Null, empty and whitespace-only values are dropped, and the values that are kept are
			// trimmed.
			if (!string.IsNullOrEmpty(value) && value.Trim().Length > 0)
				m_lstProps.Add(new TPropValue(key, value.Trim(), LangNote(note), bPhone));
		}

		/// <summary>"(business 2)" -> Globals.Lang["LID_NOTE_BUSINESS_2"]; the English note when the language has none.</summary>
		private static string LangNote(string note)
		{
			if (note == null) return null;
			// Parentheses are stripped, and spaces and '/' become '_': "(TTY/TDD)" gives
			// "LID_NOTE_TTY_TDD".
			string k = "LID_NOTE_" + note.Trim('(', ')').Replace(' ', '_').Replace('/', '_').ToUpperInvariant();
			string s = Globals.Lang[k];
			// When Globals.Lang returns the key itself, it is taken as having no text, so the
			// English note is kept.
			return s == k ? note : s;
		}

		private static string Join(string sep, params string[] ar)
		{
			List<string> lst = new List<string>();
			foreach (string s in ar) if (!string.IsNullOrEmpty(s) && s.Trim().Length > 0) lst.Add(s.Trim());
			return string.Join(sep, lst.ToArray());
		}
		private static string OneLine(string s)
		{
			// Line breaks become ", " and blank lines vanish: "1 Main St\r\n\r\nTown" gives "1
			// Main St, Town".
			return s == null ? null : Join(", ", s.Replace("\r", "").Split('\n'));
		}
		private static string DateText(DateTime dt)
		{
			// Uses the current culture's short date. MinValue and years 4500 or later give null,
			// so Add drops the field.
			return dt.Year >= 4500 || dt == DateTime.MinValue ? null : dt.ToShortDateString();
		}

		/// <summary>The contact picture is the attachment "ContactPicture.jpg"; the preview is scaled to PHOTO_SIZE.</summary>
		private static Bitmap LoadPhoto(RDOContactItem c)
		{
			try
			{
				RDOAttachments atts = c.Attachments;
				for (int i = 1; atts != null && i <= atts.Count; i++)
				{
					RDOAttachment att = atts.Item(i);
					if (!string.Equals(att.FileName, "ContactPicture.jpg", StringComparison.OrdinalIgnoreCase)) continue;
					// Image.FromFile needs a file, and a new GUID in the name keeps concurrent
					// loads from sharing one.
					string sFile = Path.Combine(Path.GetTempPath(), "dr_photo_" + Guid.NewGuid().ToString("N") + ".jpg");
					att.SaveAsFile(sFile);
					try
					{
						// The using block disposes the image before the finally deletes the file,
						// which Image.FromFile keeps open while the image lives.
						using (Image img = Image.FromFile(sFile))
						{
							// The picture is scaled down to fit PHOTO_SIZE and never up: 200x100
							// gives scale 0.48 and 96x48, while a 50x40 picture stays 50x40.
							double scale = Math.Min(1.0, (double)PHOTO_SIZE / Math.Max(img.Width, img.Height));
							// Each side is at least 1 pixel, e.g. 1000x5 would give 96x0 and
							// becomes 96x1.
							return new Bitmap(img, Math.Max(1, (int)(img.Width * scale)), Math.Max(1, (int)(img.Height * scale)));
						}
					}
					finally
					{
						File.Delete(sFile);
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged, and the contact is then shown without a photo.
				Globals.Log.Error(dbgMODULENAME + ".LoadPhoto", ex);
			}
			return null;
		}
	}
}
