// Stand-in for Unity's Localization package (UnityEngine.Localization): string tables registered by the host, one locale.
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine.Localization.Settings;

namespace UnityEngine.Localization
{
    [Serializable]
    public struct TableReference
    {
        [SerializeField] private string _tableCollectionName;

        public string TableCollectionName => _tableCollectionName;

        public bool IsEmpty => string.IsNullOrEmpty(_tableCollectionName);

        public static implicit operator TableReference(string tableCollectionName)
        {
            return new TableReference { _tableCollectionName = tableCollectionName };
        }
    }

    [Serializable]
    public struct TableEntryReference
    {
        [SerializeField] private string _key;

        public string Key => _key;

        public bool IsEmpty => string.IsNullOrEmpty(_key);

        public static implicit operator TableEntryReference(string key)
        {
            return new TableEntryReference { _key = key };
        }
    }

    [Serializable]
    public class LocalizedString
    {
        [SerializeField] private TableReference _tableReference;
        [SerializeField] private TableEntryReference _tableEntryReference;

        public LocalizedString()
        {
        }

        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            _tableReference = tableReference;
            _tableEntryReference = entryReference;
        }

        /// <summary>True when the reference names no table or no entry.</summary>
        public bool IsEmpty => _tableReference.IsEmpty || _tableEntryReference.IsEmpty;

        /// <summary>Used by <see cref="GetLocalizedString()"/>.</summary>
        public IList<object> Arguments { get; }

        public string GetLocalizedString()
        {
            object[] arguments = Arguments == null ? null : new List<object>(Arguments).ToArray();
            return LocalizationSettings.StringDatabase.GetLocalizedString(_tableReference, _tableEntryReference, arguments);
        }
    }
}

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
    }

    public class LocalizedStringDatabase
    {
        private readonly Dictionary<string, Dictionary<string, string>> _tables = new Dictionary<string, Dictionary<string, string>>();

        // stand-in only: registers (or replaces) a string table, as a project's localization assets would provide it.
        public void AddTable(string tableName, IDictionary<string, string> entries)
        {
            _tables[tableName] = new Dictionary<string, string>(entries);
        }

        /// <summary>
        /// The entry's text, formatted with string.Format when arguments are given; a missing table or entry gives
        /// "No translation found for 'ENTRY' in TABLE".
        /// </summary>
        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, params object[] arguments)
        {
            string key = tableEntryReference.Key;
            if (key == null || !_tables.TryGetValue(tableReference.TableCollectionName ?? "", out Dictionary<string, string> table)
                || !table.TryGetValue(key, out string value))
            {
                return $"No translation found for '{key}' in {tableReference.TableCollectionName}";
            }
            return arguments == null || arguments.Length == 0 ? value : string.Format(CultureInfo.InvariantCulture, value, arguments);
        }
    }
}

namespace UnityEngine.Localization.Components
{
    /// <summary>Writes its string into a TextMeshProUGUI on the same GameObject, if there is one.</summary>
    public class LocalizeStringEvent : MonoBehaviour
    {
        [SerializeField] private LocalizedString _stringReference = new LocalizedString();

        public LocalizedString StringReference
        {
            get => _stringReference;
        }

        public void RefreshString()
        {
            if (_stringReference == null)
            {
                return;
            }
            string value = _stringReference.GetLocalizedString();
            TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
            if (text != null)
            {
                text.text = value;
            }
        }

        private void OnEnable() => RefreshString();
    }
}
