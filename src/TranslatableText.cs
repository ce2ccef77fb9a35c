/*
 * Treats the Text's current contents as the key, so calling Translate twice looks up the already
 * translated text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 把同一物体上Text中的键翻译成当前语言的文本
/// </summary>
public class TranslatableText : MonoBehaviour
{
    public void Translate()
    {
        Text text = GetComponent<Text>();
        text.text = LocalizationManager.Instance.GetString(text.text);
    }
}
