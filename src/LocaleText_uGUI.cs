using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps its Text (or TextMesh) in the current language: set on enable and on each locale change.
/// </summary>
public class LocaleText_uGUI : MonoBehaviour
{
    public string txtID = string.Empty;

    void OnEnable()
    {
        LocaleManager.OnLocaleChangedEvent += OnLocaleChanged;
        OnLocaleChanged(null);
    }

    void OnDisable()
    {
        LocaleManager.OnLocaleChangedEvent -= OnLocaleChanged;
    }

    void OnLocaleChanged(Locale locale)
    {
        if (txtID == string.Empty)
            return;
        Text text = GetComponent<Text>();
        if (text != null)
            text.setTextWithID(txtID);
        else if (GetComponent<TextMesh>() != null)
            GetComponent<TextMesh>().setTextWithID(txtID);
    }
}
