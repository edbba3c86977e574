/*
 * A label whose text is the key's localized value with param filled in as {0}. Changing param
 * shows only at the next refresh.
 */
using UnityEngine;
using Jalvanor.Thylacine.Commons.Managers;

namespace Jalvanor.Thylacine.Commons.View
{
    [ExecuteInEditMode]
    public class LocalizedLabelFormatted : LocalizedLabel
    {
        public string param = string.Empty;

        public override string Text
        {
            get {
                return string.Format(LanguageManager.Singleton.GetValue(key), param);
            }
        }
    }    
}
