/*
 * Extension methods that look up a localized string by ID in LocaleManager's XML document and
 * write it into a Text or TextMesh. A failed lookup yields an empty string, and every setter then
 * leaves the existing text unchanged. Formatted variants apply one or two literal key/value
 * replacements. setTextWithkey stores its parameters on a Locale_FormattedText, so later locale
 * changes reapply them.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Linq;
using UnityEngine.UI;

public static class LocalizationExtention
{
	public static void setText(this Text _txt, string _text) {
		_txt.text = _text;
	}

	public static void setText(this TextMesh _txt, string _text) {
		_txt.text = _text;
	}

	public static void setTextWithID(this Text _txt, string _txtID)
	{
		string txtNewValue = GetTextFromID(_txtID);

		if (! txtNewValue.Equals(string.Empty)) 
		{
			// The ID is recorded on an attached LocaleText_uGUI only when the lookup succeeded.
			LocaleText_uGUI localeTxt = _txt.GetComponent<LocaleText_uGUI>();
			if (localeTxt != null) {
				localeTxt.txtID = _txtID;
			}
		}

		// The entry "@" clears the text. Because empty entries count as missing, this is the only
		// way a lookup can blank a Text.
		_txt.text = (!txtNewValue.Equals (string.Empty)) ? ((txtNewValue.Equals("@")) ? string.Empty : txtNewValue) : _txt.text;
	}

	public static void setFormattedTextWithID(this Text _txt, string _txtID, TextFormation formation, TextFormation formation2 = null)
	{
		string txtNewValue = GetTextFromID(_txtID);

		if (! txtNewValue.Equals(string.Empty)) 
		{
			LocaleText_uGUI localeTxt = _txt.GetComponent<LocaleText_uGUI>();
			if (localeTxt != null) {
				localeTxt.txtID = _txtID;
			}
			// Replace substitutes every occurrence; for example, "Level ### of ###" with key "###"
			// and value "3" gives "Level 3 of 3".
			if (txtNewValue.Contains(formation.Key))
			{
				txtNewValue = txtNewValue.Replace(formation.Key, formation.Value);
			}
			if (formation2 != null) {
				if (txtNewValue.Contains(formation2.Key))
				{
					txtNewValue = txtNewValue.Replace(formation2.Key, formation2.Value);
				}
			}
		}

		_txt.text = (!txtNewValue.Equals (string.Empty)) ? txtNewValue : _txt.text;
	}

	public static void setTextWithID(this TextMesh _txt, string _txtID)
	{
		string txtNewValue = GetTextFromID(_txtID);
		
		if (! txtNewValue.Equals(string.Empty)) 
		{
			LocaleText_uGUI localeTxt = _txt.GetComponent<LocaleText_uGUI>();
			if (localeTxt != null) {
				localeTxt.txtID = _txtID;
			}
		}
		
		_txt.text = (!txtNewValue.Equals (string.Empty)) ? txtNewValue : _txt.text;
	}


	public static void setFormattedTextWithID(this TextMesh _txt, string _txtID, TextFormation formation)
	{
		string txtNewValue = GetTextFromID(_txtID);

		if (! txtNewValue.Equals(string.Empty)) 
		{
			LocaleText_uGUI localeTxt = _txt.GetComponent<LocaleText_uGUI>();
			if (localeTxt != null) {
				localeTxt.txtID = _txtID;
			}
			if (txtNewValue.Contains(formation.Key))
			{
				txtNewValue = txtNewValue.Replace(formation.Key, formation.Value);
			}
		}
		_txt.text = (!txtNewValue.Equals (string.Empty)) ? txtNewValue : _txt.text;
	}

	public static string GetTextFromID(string _txtID)
	{
		if (_txtID != string.Empty && Singleton<LocaleManager>.Instance)
        {
			// The first <string> element whose name attribute equals the ID wins, so duplicate
			// names after it are ignored.
			XElement val = Singleton<LocaleManager>.Instance.xDocLocale.Descendants("string").Where(txt => txt.Attribute("name").Value == _txtID).FirstOrDefault();
			
			// An element with empty content is treated the same as a missing one.
			if (val != null && val.Value != string.Empty)
			{
				return val.Value;
			}
		}
		
		return string.Empty;
	}

	public static string GetTextID(this Text _txt)
	{
		// Returns null, not an empty string, when no LocaleText_uGUI is attached.
		if (_txt.GetComponent<LocaleText_uGUI>() != null) {
			return _txt.GetComponent<LocaleText_uGUI>().txtID;
		}
		return null;
	}


	// FORMATTED TEXT
	public static void setTextWithkey(this Text _txt, string _txtId, string _value, string _key = "###")
	{
		Locale_FormattedText txt = _txt.GetComponent<Locale_FormattedText>();

		if(txt != null)
        {
			txt.txtID = _txtId;
			txt.value = _value;
			txt.key = _key;

			// On an inactive object the values are only stored. They are shown the next time
			// OnLocaleChanged runs, such as from Start on first activation or on a locale change.
			if (txt.gameObject.activeSelf)
				txt.setText();
		}
	}

	public static void setTextWithkey(this Locale_FormattedText _txt, string _txtId, string _value, string _key = "###")
	{
		_txt.txtID = _txtId;
		_txt.value = _value;
		_txt.key = _key;

		// Unlike the Text overload, this applies the text immediately, whether or not the object
		// is active.
		_txt.setText();
	}
}
