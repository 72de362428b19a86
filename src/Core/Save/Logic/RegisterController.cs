/*
 * Stores save data as a tree of registers, each holding numbered JSON values and nested registers
 * keyed by Guid. A RegisterController wraps one RegisterData node, and Child makes controllers for
 * nested nodes that share the same database and pending list. Values and runtime-register save
 * callbacks are written at once. Load callbacks are queued on their controller and run only when
 * RunReadyLoads finds that all of the controller's OnCanProceed handlers return true. UintID and
 * UlongID are written as plain numbers through IdConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Data;

namespace ElleLia.Core.Save.Logic
{
    /// <summary>
    /// The content of one register as written to the save file.
    /// </summary>
    internal class RegisterData
    {
        /// <summary>
        /// Keyed by the uint passed to SetValue and GetValue; each value stays a JsonElement, so it
        /// is deserialized to whatever type the reader asks for.
        /// </summary>
        public Dictionary<uint, JsonElement> Values { get; set; } = new();
        /// <summary>
        /// Nested registers: runtime ones from CreateRuntimeRegister and ones made by Child with
        /// p_create.
        /// </summary>
        public Dictionary<Guid, RegisterData> Children { get; set; } = new();
    }

    /// <summary>
    /// Reads and writes one register. Save callbacks run at once; load callbacks wait in the
    /// pending list until OnCanProceed allows them (see RunReadyLoads).
    /// </summary>
    internal class RegisterController : ISaveRegisterController, ILoadRegisterController
    {
        /// <summary>
        /// Used by every read and write, so UintID and UlongID serialize as numbers both as values
        /// and as dictionary keys.
        /// </summary>
        public static readonly JsonSerializerOptions Options = new()
        {
            Converters =
            {
                new IdConverter<UintID>(x => x.Value, x => new UintID((uint)x)),
                new IdConverter<UlongID>(x => x.Value, x => new UlongID(x)),
            },
        };

        public event Func<bool> OnCanProceed;

        private readonly RegisterData _data;
        private readonly SaveElementsDatabaseSO _database;
        /// <summary>
        /// Every child controller gets this same list, so one RunReadyLoads call sees registers
        /// queued anywhere in the tree.
        /// </summary>
        private readonly List<RegisterController> _pending;
        /// <summary>
        /// Load callbacks queued on this wrapper, each paired with the nested register it receives.
        /// </summary>
        private readonly List<(Guid Register, Action<ILoadRegisterController> Callback)> _loads = new();

        public RegisterController(RegisterData p_data, SaveElementsDatabaseSO p_database, List<RegisterController> p_pending)
        {
            _data = p_data;
            _database = p_database;
            _pending = p_pending;
        }

        /// <summary>
        /// With no handlers the register may proceed. Otherwise each handler is invoked in turn,
        /// and All stops at the first one that returns false.
        /// </summary>
        private bool CanProceed => OnCanProceed == null || OnCanProceed.GetInvocationList().All(x => ((Func<bool>)x)());

        public void SetValue<T>(uint p_key, T p_value, bool p_defaultWhenMissing = false)
        {
            // Example: SetValue(3, 0, true) removes key 3 instead of storing 0, and
            // GetValue<int>(3, true) then returns 0 again.
            if (p_defaultWhenMissing && EqualityComparer<T>.Default.Equals(p_value, default))
            {
                _data.Values.Remove(p_key);
            }
            else
            {
                _data.Values[p_key] = JsonSerializer.SerializeToElement(p_value, Options);
            }
        }

        public T GetValue<T>(uint p_key, bool p_defaultWhenMissing = false)
        {
            if (_data.Values.TryGetValue(p_key, out JsonElement value))
            {
                return value.Deserialize<T>(Options);
            }
            if (p_defaultWhenMissing)
            {
                return default;
            }
            throw new KeyNotFoundException($"Save register has no value at key {p_key}");
        }

        public Guid CreateRuntimeRegister(SaveRegisterDefinitionSO p_definition)
        {
            // The new id is a random Guid and the child starts empty, so callers must keep the
            // returned id to reach it.
            Guid id = Guid.NewGuid();
            _data.Children[id] = new RegisterData();
            return id;
        }

        /// <summary>
        /// A GUID string that is not in the database makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public Guid CreateRuntimeRegister(string p_definitionGuid) => CreateRuntimeRegister(_database.GuidToRegister[new Guid(p_definitionGuid)]);

        /// <summary>
        /// Nothing is deferred: the callback runs at once on the child. If no child has that id,
        /// Child returns null and the callback receives null.
        /// </summary>
        public void SubscribeRuntimeRegisterSaveCallback(Guid p_register, Action<ISaveRegisterController> p_callback) => p_callback(Child(p_register));

        public void RemoveAllRuntimeElements() => _data.Children.Clear();

        public void SubscribeRuntimeRegisterLoadCallback(Guid p_register, Action<ILoadRegisterController> p_callback)
        {
            _loads.Add((p_register, p_callback));
            // A controller appears at most once in the pending list, however many callbacks it
            // queues.
            if (!_pending.Contains(this))
            {
                _pending.Add(this);
            }
        }

        public void SubscribeRuntimeRegisterLoadCallback(Action<ILoadRegisterController> p_callback)
        {
            // Queues one entry per existing child. A register with no children queues nothing and
            // is not added to the pending list.
            foreach (Guid register in _data.Children.Keys)
            {
                SubscribeRuntimeRegisterLoadCallback(register, p_callback);
            }
        }

        /// <summary>
        /// The nested register of that id, created when missing if p_create, else null.
        /// </summary>
        public RegisterController Child(Guid p_register, bool p_create = false)
        {
            if (!_data.Children.TryGetValue(p_register, out RegisterData data))
            {
                if (!p_create)
                {
                    return null;
                }
                // Created empty and stored, so every later controller for this id reads and writes
                // the same data.
                _data.Children[p_register] = data = new RegisterData();
            }
            // Each call returns a new wrapper over the shared data, so OnCanProceed handlers and
            // queued loads belong only to the wrapper they were added on.
            return new RegisterController(data, _database, _pending);
        }

        /// <summary>
        /// Runs the load callbacks of every pending register that may proceed, including the ones
        /// that these callbacks subscribe.
        /// </summary>
        public static void RunReadyLoads(List<RegisterController> p_pending)
        {
            RegisterController ready;
            // Scans from the start again after each batch, so registers that callbacks add are
            // picked up. The loop ends when no pending register can proceed, and blocked ones stay
            // in the list.
            while ((ready = p_pending.FirstOrDefault(x => x.CanProceed)) != null)
            {
                p_pending.Remove(ready);
                // Copied and cleared before the callbacks run. A callback that queues more loads
                // on the same controller therefore starts a fresh batch, which re-adds the
                // controller to the pending list because it was just removed.
                var loads = ready._loads.ToArray();
                ready._loads.Clear();
                foreach (var (register, callback) in loads)
                {
                    // Child is called without p_create, so a callback gets null if its register id
                    // has no data.
                    callback(ready.Child(register));
                }
            }
        }

        /// <summary>
        /// Converts an id type through a ulong. It is written as a JSON number, or as its decimal
        /// string when it is a dictionary key.
        /// </summary>
        private class IdConverter<T> : JsonConverter<T>
        {
            private readonly Func<T, ulong> _get;
            private readonly Func<ulong, T> _create;

            public IdConverter(Func<T, ulong> p_get, Func<ulong, T> p_create)
            {
                _get = p_get;
                _create = p_create;
            }

            public override T Read(ref Utf8JsonReader p_reader, Type p_type, JsonSerializerOptions p_options) => _create(p_reader.GetUInt64());
            public override void Write(Utf8JsonWriter p_writer, T p_value, JsonSerializerOptions p_options) => p_writer.WriteNumberValue(_get(p_value));
            /// <summary>
            /// JSON property names are always strings, so the key form parses the decimal text back
            /// into a ulong.
            /// </summary>
            public override T ReadAsPropertyName(ref Utf8JsonReader p_reader, Type p_type, JsonSerializerOptions p_options) => _create(ulong.Parse(p_reader.GetString()));
            public override void WriteAsPropertyName(Utf8JsonWriter p_writer, T p_value, JsonSerializerOptions p_options) => p_writer.WritePropertyName(_get(p_value).ToString());
        }
    }
}
