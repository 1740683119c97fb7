/*
 * Displays localized text on a TextMesh. Each label makes sure the shared LocaleManager_Balloon
 * exists. It then either resolves a TxtID in the manager's XML table or shows a string from the
 * caller, applying key/value substitutions held as TextFormation_Balloon pairs. The font size is
 * the size captured at wake, scaled by the locale percentage and, for table entries, by the
 * entry's ScaleFactor; the text is then optionally wrapped word by word to a measured width. While
 * enabled, a label listens to the manager's change event and rebuilds from its stored TxtID,
 * substitutions and wrap width.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// A placeholder key and its replacement; string.Replace swaps every occurrence of the key.
/// </summary>
public class TextFormation_Balloon
{
    public TextFormation_Balloon(string _Key, string _Value)
    {
        Key = _Key;
        Value = _Value;
    }

    public string Key   { get; set; }
    public string Value { get; set; }
}

[RequireComponent(typeof(TextMesh))]
public class LocaleText_Balloon : MonoBehaviour
{
    /// <summary>
    /// Name of the table entry this label shows; empty means the label holds literal text and is
    /// not refreshed when the locale changes.
    /// </summary>
    public string TxtID = string.Empty;

    /// <summary>
    /// Maximum rendered width in world units, compared with the renderer's bounds; 0 turns wrapping
    /// off.
    /// </summary>
    public float TextWrapWidth;
    /// <summary>
    /// Unscaled base font size, taken from the TextMesh when first needed. Every scaling starts
    /// from it, so repeated locale changes do not shrink the text step by step.
    /// </summary>
    private float textFontSize;
    /// <summary>
    /// The substitutions TxtID was last set with, applied again when the locale changes.
    /// </summary>
    private List<TextFormation_Balloon> textFormation = new List<TextFormation_Balloon>();

    void Awake()
    {
        // Creating the manager here means it has woken before any Set call reads instance.
        LocaleManager_Balloon.init();
        textFontSize = textFontSize == 0 ? GetComponent<TextMesh>().fontSize : textFontSize;
    }

    void OnEnable()
    {
        // Subscribes before refreshing, and refreshes now because the locale may have changed
        // while this label was disabled and unsubscribed.
        LocaleManager_Balloon.OnLocaleChangedEvent += this.OnLocaleChanged;

        if (LocaleManager_Balloon.instance != null)
        {
            OnLocaleChanged(LocaleManager_Balloon.instance.currentLocale);
        }
    }

    void OnDisable()
    {
        // The event is static, so without this a disabled or destroyed label would still be
        // called.
        LocaleManager_Balloon.OnLocaleChangedEvent -= this.OnLocaleChanged;
    }

    public void WrapText()
    {
        WrapText(GetComponent<TextMesh>());
    }
    /// <summary>
    /// Wraps the current text again. The given width replaces TextWrapWidth only when
    /// OverWriteCurrentWrapValue is true; otherwise the stored width is used.
    /// </summary>
    public void WrapText(float _textWrapWidth, bool OverWriteCurrentWrapValue = false)
    {
        if(OverWriteCurrentWrapValue)
        {
            TextWrapWidth = _textWrapWidth;
        }

        WrapText(GetComponent<TextMesh>());
    }

    /// <summary>
    /// Greedy wrap: each word is added to the current line, the line is rendered, and if its
    /// measured width exceeds TextWrapWidth the word starts a new line. For the words a b c, where
    /// "a b " fits but "a b c " does not, the result is "a b \nc ". Every word keeps a trailing
    /// space, and a word wider than the limit still gets a line of its own.
    /// </summary>
    public void WrapText(TextMesh txtMesh)
    {
        if (TextWrapWidth != 0)
        {
            // Splits on the space character only; existing line breaks are not split points.
            string[] words = txtMesh.text.ToString().Split(" "[0]);

            Transform ttransform = txtMesh.transform;
            string result = string.Empty;
            string tempString = string.Empty;
            for (int i = 0; i < words.Length; i++)
            {
                tempString = tempString + words[i] + " ";
                txtMesh.text = tempString;

                // Bounds are axis-aligned in world space, so the text is measured unrotated and
                // its rotation is restored right after.
                Quaternion tRotation = ttransform.rotation;
                ttransform.rotation = Quaternion.identity;
                float wrappedSizeX = txtMesh.GetComponent<Renderer>().bounds.size.x;
                ttransform.rotation = tRotation;

                if (wrappedSizeX > TextWrapWidth)
                {
                    tempString = words[i] + " ";
                    // No break is added while nothing has been placed yet, so an over-wide first
                    // word does not start with an empty line.
                    if (result != string.Empty)
                    {
                        result = result + "\n" + words[i] + " ";
                    }
                    else
                    {
                        result = result + words[i] + " ";
                    }
                }
                else
                {
                    result = result + words[i] + " ";
                }
            }
            // The temporary measuring text is replaced by the assembled result.
            txtMesh.text = result;
        }
    }

    /// <summary>
    /// The same lookup as the manager's GetLocaleString, reading the shared instance's table;
    /// returns null when the ID is empty or unknown or its entry is empty.
    /// </summary>
    public string GetLocaleString(string _txtID)
    {
        if (_txtID != string.Empty)
        {
            XElement xStr = (from txt in LocaleManager_Balloon.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == _txtID select txt).FirstOrDefault();
            if (xStr != null)
            {
                if (xStr.Value != string.Empty)
                {
                    return xStr.Value;
                }
            }
        }

        return null;
    }

    public void SetLocaleTextID(string _txtID, float _textWrapWidth = 0)
    {
        // Clearing the substitutions means a later locale change shows the entry unformatted.
        TxtID = _txtID;
        textFormation = new List<TextFormation_Balloon>();
        TextMesh txtMesh = GetComponent<TextMesh>();
        // Cleared first, so an empty or unknown ID, or an empty entry, leaves the label blank
        // rather than showing the previous text.
        txtMesh.text = string.Empty;

        if (TxtID != string.Empty)
        {
            XElement xStr = (from txt in LocaleManager_Balloon.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();
            if (xStr != null)
            {
                if (xStr.Value != string.Empty)
                {
                    txtMesh.text = xStr.Value;

                    textFontSize = textFontSize == 0 ? txtMesh.fontSize : textFontSize;
                    // 45 base at 90 % gives (int)40.5 = 40. A ScaleFactor of 1.1 then gives
                    // RoundToInt(44) = 44. Every entry needs a ScaleFactor attribute that
                    // float.Parse accepts, written with a dot whatever the device's culture.
                    txtMesh.fontSize = (int)(textFontSize * (int)LocaleManager_Balloon.instance.currentLocaleScale / 100);
                    float scaleFactor = float.Parse(xStr.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                    txtMesh.fontSize = Mathf.RoundToInt(txtMesh.fontSize * scaleFactor);


                    // Replaces the stored width only when an entry is found; the default of 0
                    // turns wrapping off.
                    TextWrapWidth = _textWrapWidth;
                    WrapText(txtMesh);
                }
            }
        }
    }

    /// <summary>
    /// Like SetLocaleTextID, with one placeholder substitution that is stored so OnLocaleChanged
    /// applies it to the new language's entry.
    /// </summary>
    public void SetLocaleFormattedTextID(string _txtID, string _replaceKey, string _replaceValue, float _textWrapWidth = 0)
    {
        TxtID = _txtID;
        textFormation = new List<TextFormation_Balloon> { new TextFormation_Balloon(_replaceKey, _replaceValue) };
        TextMesh txtMesh = GetComponent<TextMesh>();
        txtMesh.text = string.Empty;

        if (TxtID != string.Empty)
        {
            XElement xStr = (from txt in LocaleManager_Balloon.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();
            if (xStr != null)
            {
                if (xStr.Value != string.Empty)
                {
                    string tmpString = xStr.Value;
                    // Replace swaps every occurrence of the key; the Contains check skips the call
                    // when the key is absent.
                    if (tmpString.Contains(_replaceKey))
                    {
                        tmpString = tmpString.Replace(_replaceKey, _replaceValue);
                    }
                    txtMesh.text = tmpString;

                    textFontSize = textFontSize == 0 ? txtMesh.fontSize : textFontSize;
                    txtMesh.fontSize = (int)(textFontSize * (int)LocaleManager_Balloon.instance.currentLocaleScale / 100);
                    float scaleFactor = float.Parse(xStr.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                    txtMesh.fontSize = Mathf.RoundToInt(txtMesh.fontSize * scaleFactor);

                    TextWrapWidth = _textWrapWidth;
                    WrapText(txtMesh);
                }
            }
        }
    }

    /// <summary>
    /// The same as the single-pair SetLocaleFormattedTextID, except that TextWrapWidth is left as
    /// it was. The label therefore wraps to its existing width, both now and on later locale
    /// changes.
    /// </summary>
    public void SetLocaleFormattedTextID_DefaultWrap(string _txtID, string _replaceKey, string _replaceValue)
    {
        TxtID = _txtID;
        textFormation = new List<TextFormation_Balloon> { new TextFormation_Balloon(_replaceKey, _replaceValue) };
        TextMesh txtMesh = GetComponent<TextMesh>();
        txtMesh.text = string.Empty;

        if (TxtID != string.Empty)
        {
            XElement xStr = (from txt in LocaleManager_Balloon.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();
            if (xStr != null)
            {
                if (xStr.Value != string.Empty)
                {
                    string tmpString = xStr.Value;
                    if (tmpString.Contains(_replaceKey))
                    {
                        tmpString = tmpString.Replace(_replaceKey, _replaceValue);
                    }
                    txtMesh.text = tmpString;

                    textFontSize = textFontSize == 0 ? txtMesh.fontSize : textFontSize;
                    txtMesh.fontSize = (int)(textFontSize * (int)LocaleManager_Balloon.instance.currentLocaleScale / 100);
                    float scaleFactor = float.Parse(xStr.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                    txtMesh.fontSize = Mathf.RoundToInt(txtMesh.fontSize * scaleFactor);

                    WrapText(txtMesh);
                }
            }
        }
    }

    /// <summary>
    /// The most general table form, and the one OnLocaleChanged calls for every label with a TxtID,
    /// even when the list is empty.
    /// </summary>
    public void SetLocaleFormattedTextID(string _txtID, System.Collections.Generic.List<TextFormation_Balloon> _textformation, float _textWrapWidth = 0)
    {
        TxtID = _txtID;
        // The caller's list object itself is kept, so later edits to it take effect on the next
        // locale change.
        textFormation = _textformation;
        TextMesh txtMesh = GetComponent<TextMesh>();
        txtMesh.text = string.Empty;

        if (TxtID != string.Empty)
        {
            XElement xStr = (from txt in LocaleManager_Balloon.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();
            if (xStr != null)
            {
                if (xStr.Value != string.Empty)
                {
                    string tmpString = xStr.Value;

                    // Pairs run in list order, so a later key can match text inserted by an
                    // earlier value.
                    foreach (TextFormation_Balloon item in _textformation)
                    {
                        if (tmpString.Contains(item.Key))
                        {
                            tmpString = tmpString.Replace(item.Key, item.Value);
                        }
                    }

                    txtMesh.text = tmpString;

                    textFontSize = textFontSize == 0 ? txtMesh.fontSize : textFontSize;
                    txtMesh.fontSize = (int)(textFontSize * (int)LocaleManager_Balloon.instance.currentLocaleScale / 100);
                    float scaleFactor = float.Parse(xStr.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                    txtMesh.fontSize = Mathf.RoundToInt(txtMesh.fontSize * scaleFactor);

                    TextWrapWidth = _textWrapWidth;
                    WrapText(txtMesh);
                }
            }
        }
    }

    /// <summary>
    /// TxtID becomes _txtID, empty when none is given, and ScaleFactor is applied only with one.
    /// OnLocaleChanged re-resolves a stored TxtID; a label without one keeps its text.
    /// </summary>
    public void SetLocaleString(string _localeString, string _txtID = "", float _textWrapWidth = 0)
    {
        TxtID = _txtID;
        textFormation = new List<TextFormation_Balloon>();
        TextMesh txtMesh = GetComponent<TextMesh>();
        txtMesh.text = string.Empty;
        txtMesh.text = _localeString;

        textFontSize = textFontSize == 0 ? txtMesh.fontSize : textFontSize;
        // Scaled by the locale percentage only; when a TxtID is given, the ScaleFactor below
        // multiplies on top of this.
        txtMesh.fontSize = (int)(textFontSize * (int)LocaleManager_Balloon.instance.currentLocaleScale / 100);
        
        if (_txtID.Length > 0)
        {
            XElement xStr = (from txt in LocaleManager_Balloon.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();
            if (xStr != null)
            {
                if (xStr.Value != string.Empty)
                {
                    float scaleFactor = float.Parse(xStr.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                    txtMesh.fontSize = Mathf.RoundToInt(txtMesh.fontSize * scaleFactor);
                }
            }
        }

        // The wrap width is replaced even without an ID, so the default of 0 turns wrapping off.
        TextWrapWidth = _textWrapWidth;
        WrapText(txtMesh);
    }

    /// <summary>
    /// Substitutes one key in a string from the caller. The pair and _txtID are stored, so a
    /// non-empty _txtID makes the next locale change replace this text with that entry, formatted
    /// with the same pair.
    /// </summary>
    public void SetLocaleFormattedString(string _localeString, string _replaceKey, string _replaceValue, string _txtID = "", float _textWrapWidth = 0)
    {
        TxtID = _txtID;
        textFormation = new List<TextFormation_Balloon> { new TextFormation_Balloon(_replaceKey, _replaceValue) };
        TextMesh txtMesh = GetComponent<TextMesh>();
        txtMesh.text = string.Empty;
        string tmpString = _localeString;
        if (tmpString.Contains(_replaceKey))
        {
            tmpString = tmpString.Replace(_replaceKey, _replaceValue);
        }
        txtMesh.text = tmpString;

        textFontSize = textFontSize == 0 ? txtMesh.fontSize : textFontSize;
        txtMesh.fontSize = (int)(textFontSize * (int)LocaleManager_Balloon.instance.currentLocaleScale / 100);

        if (_txtID.Length > 0)
        {
            XElement xStr = (from txt in LocaleManager_Balloon.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();
            if (xStr != null)
            {
                if (xStr.Value != string.Empty)
                {
                    float scaleFactor = float.Parse(xStr.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                    txtMesh.fontSize = Mathf.RoundToInt(txtMesh.fontSize * scaleFactor);
                }
            }
        }

        TextWrapWidth = _textWrapWidth;
        WrapText(txtMesh);
    }

    /// <summary>
    /// The list form of the above; the caller's list is kept and applied in order, as in
    /// SetLocaleFormattedTextID.
    /// </summary>
    public void SetLocaleFormattedString(string _localeString, System.Collections.Generic.List<TextFormation_Balloon> _textformation, string _txtID = "", float _textWrapWidth = 0)
    {
        TxtID = _txtID;
        textFormation = _textformation;
        TextMesh txtMesh = GetComponent<TextMesh>();
        txtMesh.text = string.Empty;
        string tmpString = _localeString;

        foreach (TextFormation_Balloon item in _textformation)
        {
            if (tmpString.Contains(item.Key))
            {
                tmpString = tmpString.Replace(item.Key, item.Value);
            }
        } 
        txtMesh.text = tmpString;

        textFontSize = textFontSize == 0 ? txtMesh.fontSize : textFontSize;
        txtMesh.fontSize = (int)(textFontSize * (int)LocaleManager_Balloon.instance.currentLocaleScale / 100);

        if (_txtID.Length > 0)
        {
            XElement xStr = (from txt in LocaleManager_Balloon.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();
            if (xStr != null)
            {
                if (xStr.Value != string.Empty)
                {
                    float scaleFactor = float.Parse(xStr.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                    txtMesh.fontSize = Mathf.RoundToInt(txtMesh.fontSize * scaleFactor);
                }
            }
        }

        TextWrapWidth = _textWrapWidth;
        WrapText(txtMesh);
    }

    /// <summary>
    /// Shows a literal string wrapped to the current TextWrapWidth. TxtID is cleared, so locale
    /// changes leave the text alone; textFormation is left as it was, and no ScaleFactor applies.
    /// </summary>
    public void SetLocaleStringWithWrap(string _localeString)
    {
        TxtID = string.Empty;
        TextMesh txtMesh = GetComponent<TextMesh>();
        txtMesh.text = string.Empty;
        txtMesh.text = _localeString;

        textFontSize = textFontSize == 0 ? txtMesh.fontSize : textFontSize;
        txtMesh.fontSize = (int)(textFontSize * (int)LocaleManager_Balloon.instance.currentLocaleScale / 100);

        WrapText(txtMesh);
    }

    /// <summary>
    /// The argument is not read; the new table comes from the manager's instance. Labels without a
    /// TxtID keep their literal text.
    /// </summary>
    private void OnLocaleChanged(LocaleManager_Balloon.Locales obj)
    {
        if (TxtID != string.Empty)
        {
            SetLocaleFormattedTextID(TxtID, textFormation, TextWrapWidth);
        }
    }
}
