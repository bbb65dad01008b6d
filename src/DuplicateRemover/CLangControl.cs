using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DuplicateRemover
{
	/// <summary>
	/// Holder of a form's code texts. The designer fills UnparsedTexts ("key=text" entries, the
	/// first '=' splits, the two characters \n mean a newline) from the form's resources;
	/// CLang.LocalizeForm overlays the texts of the language file in place. Hidden at run time;
	/// at design time it shows its texts.
	/// </summary>
	internal class CLangControl : Control
	{
		private List<string> m_lstUnparsed;
		private readonly Dictionary<string, string> m_mapOriginal = new Dictionary<string, string>();
		private readonly Dictionary<string, string> m_map = new Dictionary<string, string>();

		public CLangControl()
		{
			Visible = false;
		}

		public List<string> UnparsedTexts
		{
			get { return m_lstUnparsed; }
			set
			{
				m_lstUnparsed = value;
				m_mapOriginal.Clear();
				if (value != null)
				{
					foreach (string s in value)
					{
						if (string.IsNullOrEmpty(s))
							continue;
						int i = s.IndexOf('=');
						if (i <= 0)
							continue;
						m_mapOriginal[s.Substring(0, i).Trim()] = CLang.Unescape(s.Substring(i + 1));
					}
				}
				m_map.Clear();
				foreach (KeyValuePair<string, string> kv in m_mapOriginal)
					m_map[kv.Key] = kv.Value;
				Invalidate();
			}
		}

		/// <summary>Offset of the texts drawn at design time.</summary>
		public Point TextOffset { get; set; }

		/// <summary>Text for the key; the key itself when it is missing.</summary>
		public string this[string key]
		{
			get
			{
				string s;
				return (key != null && m_map.TryGetValue(key, out s)) ? s : key;
			}
		}

		/// <summary>The (localized) texts; the same instance is kept and updated by localization.</summary>
		public Dictionary<string, string> GetDictionary()
		{
			return m_map;
		}

		/// <summary>
		/// Restores the original texts, then overlays mapTexts (key -> localized text); keys
		/// unknown to UnparsedTexts are added.
		/// </summary>
		internal void Localize(IDictionary<string, string> mapTexts)
		{
			m_map.Clear();
			foreach (KeyValuePair<string, string> kv in m_mapOriginal)
				m_map[kv.Key] = kv.Value;
			if (mapTexts == null)
				return;
			foreach (KeyValuePair<string, string> kv in mapTexts)
				m_map[kv.Key] = kv.Value;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!DesignMode)
				return;
			float y = TextOffset.Y;
			foreach (KeyValuePair<string, string> kv in m_map)
			{
				e.Graphics.DrawString(kv.Key + "=" + kv.Value, Font, Brushes.Black, TextOffset.X, y);
				y += Font.GetHeight(e.Graphics);
			}
		}
	}
}
