// Stand-in for Unity's engine (UnityEngine): AndroidJavaClass/AndroidJavaObject answering the
// java.util.Locale calls of Texts (Locale.getDefault(), Locale.US, getDisplayLanguage) from this
// machine's culture (LANG/LC_ALL); any other Java call answers the default value.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;
        readonly string language;

        public AndroidJavaObject(string className) { this.className = className.Replace('/', '.'); }

        AndroidJavaObject(string className, string language) : this(className) { this.language = language; }

        bool IsLocale { get { return className == "java.util.Locale"; } }

        static string DefaultLanguage()
        {
            var culture = CultureInfo.CurrentCulture;
            return culture.Name.Length == 0 ? "en" : culture.TwoLetterISOLanguageName;
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (IsLocale && methodName == "getDefault") return (T)(object)new AndroidJavaObject(className, DefaultLanguage());
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (IsLocale && fieldName == "US") return (T)(object)new AndroidJavaObject(className, "en");
            return default(T);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (!IsLocale || language == null || methodName != "getDisplayLanguage") return default(T);
            // The language's name in the given locale's language: English names for an English locale.
            string inLanguage = args.Length > 0 && args[0] is AndroidJavaObject l ? l.language : DefaultLanguage();
            try
            {
                var culture = CultureInfo.GetCultureInfo(language);
                return (T)(object)(inLanguage == language ? culture.NativeName : culture.EnglishName);
            }
            catch (CultureNotFoundException) { return (T)(object)language; }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
