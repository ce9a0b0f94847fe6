/*
 * Keeps named values in one list, each with a scope and an internal-use flag, and writes the list
 * to a Base64 string or adds entries back from one. Initialize must run before SetVariable,
 * GetVariablesInScope or LoadSharedVariablesFromString, because all three use the list it creates.
 * After Shutdown the list is null again, so those calls throw a NullReferenceException until the
 * next Initialize. SetVariable keeps a name unique within its scope, while loading appends
 * whatever the string holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace AutoMate.VariableEngine
{
    /// <summary>
    /// A name is unique only within one scope, so "Total" may hold one value in Workflow and
    /// another in Task.
    /// </summary>
    public enum AutoMateVariableScopeType
    {
        Workflow,
        Task
    }

    /// <summary>
    /// BinaryFormatter writes only types marked serializable, so saving needs this mark. The value
    /// in BaseObject must be serializable too, or the save throws.
    /// </summary>
    [Serializable]
    public class VariableProperties
    {
        #region Variables
        protected string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        protected object m_BaseObject;
        public object BaseObject
        {
            get { return m_BaseObject; }
            set { m_BaseObject = value; }
        }
        protected bool m_IsForInternalUse;
        public bool IsForInternalUse
        {
            get { return m_IsForInternalUse; }
            set { m_IsForInternalUse = value; }
        }
        protected AutoMateVariableScopeType m_Scope;
        public AutoMateVariableScopeType Scope
        {
            get { return m_Scope; }
            set { m_Scope = value; }
        }
        #endregion
    }

    /// <summary>
    /// Holds the engine's own entry object, not a copy, so a change made through Properties shows
    /// in the engine's list.
    /// </summary>
    public class VariableCatalogEntry
    {
        #region Variables
        protected VariableProperties m_Properties;
        public VariableProperties Properties
        {
            get { return m_Properties; }
        }
        #endregion

        #region Construction
        public VariableCatalogEntry(VariableProperties Properties)
        {
            m_Properties = Properties;
        }
        #endregion
    }

    public class VariableEngine
    {
        #region Variables
        protected bool m_DesignTime;
        protected CultureInfo m_Culture;
        protected List<VariableProperties> m_Catalog;
        #endregion

        #region Construction
        public VariableEngine(bool DesignTime, int LCID)
        {
            m_DesignTime = DesignTime;
            m_Culture = new CultureInfo(LCID);
        }
        public void Initialize()
        {
            m_Catalog = new List<VariableProperties>();
        }
        public void Shutdown()
        {
            m_Catalog = null;
        }
        #endregion

        #region Catalog
        public void SetVariable(string Name, object Value, AutoMateVariableScopeType Scope, bool IsForInternalUse)
        {
            VariableProperties properties = new VariableProperties();
            properties.Name = Name;
            properties.BaseObject = Value;
            properties.Scope = Scope;
            properties.IsForInternalUse = IsForInternalUse;
            // A name already set in the scope takes the new value in its place.
            for (int i = 0; i < m_Catalog.Count; i++)
                if (m_Catalog[i].Name == Name && m_Catalog[i].Scope == Scope)
                {
                    // A new object takes the old one's index, so the entry keeps its place in the
                    // order, while wrappers handed out earlier still show the old value. Names
                    // compare exactly, so "total" after "Total" adds a second entry.
                    m_Catalog[i] = properties;
                    return;
                }
            m_Catalog.Add(properties);
        }
        public List<VariableCatalogEntry> GetVariablesInScope(AutoMateVariableScopeType Scope)
        {
            List<VariableCatalogEntry> entries = new List<VariableCatalogEntry>();
            foreach (VariableProperties properties in m_Catalog)
                if (properties.Scope == Scope)
                    entries.Add(new VariableCatalogEntry(properties));
            return entries;
        }
        #endregion

        #region Shared Variables
        public string SaveSharedVariablesToString()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, m_Catalog);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
        /// <summary>
        /// Adds the loaded entries after the ones already held, without checking names, so a name
        /// present in both ends up twice. Text that is not Base64 throws FormatException, and the
        /// list changes only after the whole string has been read.
        /// </summary>
        public void LoadSharedVariablesFromString(string Base64Serialization)
        {
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(Base64Serialization)))
            {
                m_Catalog.AddRange((List<VariableProperties>)new BinaryFormatter { Binder = new SharedVariablesBinder() }.Deserialize(stream));
            }
        }
        // Lets a shared-variables string bring back the engine's own types and plain values, and no other type that it names.
        private class SharedVariablesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
                // Arrays are judged by their element type, so a string[] value passes. A type that
                // Type.GetType cannot find gives null and is refused.
                Type element = type != null && type.IsArray ? type.GetElementType() : type;
                if (element != null && (element == typeof(List<VariableProperties>) || element.Assembly == typeof(VariableEngine).Assembly || element.IsPrimitive || element == typeof(string)))
                    return type;
                throw new SerializationException(typeName);
            }
        }
        #endregion

        #region Conversion and Names
        // A list becomes its items between commas; anything else its text in the engine's culture.
        public string ConvertResultObjectToString(object Result)
        {
            if (Result == null)
                return string.Empty;
            // Strings are themselves enumerable, so without this test "ab" would come out as
            // "a,b".
            if (Result is IEnumerable && !(Result is string))
            {
                StringBuilder builder = new StringBuilder();
                foreach (object item in (IEnumerable)Result)
                {
                    if (builder.Length > 0)
                        builder.Append(',');
                    // Items convert through this method again, so nested lists flatten and a null
                    // item adds nothing. {1, null, 3} gives "1,,3", but {null, 2} gives "2",
                    // because a comma is written only once the text is not empty.
                    builder.Append(ConvertResultObjectToString(item));
                }
                return builder.ToString();
            }
            // Numbers follow the culture's decimal mark: 1.5 gives "1.5" under LCID 1033 and "1,5"
            // under 1031.
            return Convert.ToString(Result, m_Culture);
        }
        // A letter or an underscore first, then letters, digits and underscores.
        public static bool IsValidVariableName(string VariableName)
        {
            if (string.IsNullOrEmpty(VariableName) || !(char.IsLetter(VariableName[0]) || VariableName[0] == '_'))
                return false;
            // char.IsLetter takes any Unicode letter, so "é1" passes while "a-b" fails here.
            foreach (char c in VariableName)
                if (!(char.IsLetterOrDigit(c) || c == '_'))
                    return false;
            return true;
        }
        #endregion
    }
}
