/*
 * Turns a stream of inspector callbacks (keys, values, object and array boundaries) into nested
 * dictionaries and lists. A stack holds the containers still open, and every key or value goes to
 * the one on top. Starting an object or array first stores the new collection as a value in the
 * current top, then pushes it. The root is always a dictionary, created by a StartObject or
 * PropertyKey call made while the stack is empty, and is exposed through Dictionary.
 */
using System;
using System.Collections.Generic;

using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Common.Reflection;

namespace Foundation.Common.Data {
    internal sealed class DictionaryBuilder: IObjectInspector {
        private readonly Stack<IContainer>          _stack;
        private          IDictionary<string, object> _dictionary;
        private readonly Func<string, string>       _nameTranslator;

        public DictionaryBuilder() { _stack = new Stack<IContainer>(); }

        public DictionaryBuilder(Func<string, string> nameTranslator): this() { _nameTranslator = nameTranslator; }

        public IDictionary<string, object> Dictionary {
            get { return _dictionary; }
            private set { _dictionary = value; }
        }

        private Func<string, string> NameTranslator {
            get { return _nameTranslator; }
        }

        #region IObjectInspector Members

        public void PropertyKey(string name) {
            Check.NotEmpty(name, nameof(name));

            // A key arriving with nothing open opens the root dictionary implicitly, so an outer
            // StartObject is not required.
            if(_stack.IsEmpty()) {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                _stack.Push(new DictionaryValue(dictionary));
                Dictionary = dictionary;
            }

            if(_stack.Peek().GetType() != typeof(DictionaryValue)) throw new InvalidOperationException();
            // Keys go through the translator when one was given; a null translation falls back to
            // the original name.
            _stack.Peek().PropertyKey(NameTranslator?.Invoke(name) ?? name);
        }

        public void Value(object item) {
            if(_stack.IsEmpty()) throw new InvalidOperationException();
            _stack.Peek().Value(TypeTraits.Decay(item));
        }

        public void StartObject() {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            if(_stack.IsEmpty()) {
                _stack.Push(new DictionaryValue(dictionary));
                Dictionary = dictionary;
            } else {
                // Must run before Push, while the parent is still on top, so the nested dictionary
                // takes the parent's pending key or is appended to its array.
                _stack.Peek().Value(dictionary);
                _stack.Push(new DictionaryValue(dictionary));
            }
        }

        public void EndObject() {
            if(_stack.IsEmpty() || _stack.Peek().GetType() != typeof(DictionaryValue)) throw new InvalidOperationException();
            _stack.Pop();
        }

        public void StartArray() {
            // Arrays can only be nested; a root array has no parent to hold it.
            if(_stack.IsEmpty()) throw new InvalidOperationException();

            List<object> array = new List<object>();
            // E.g. PropertyKey("a"), StartArray(), Value(1), Value(2), EndArray() leaves {"a": [1,
            // 2]} in Dictionary.
            _stack.Peek().Value(array);
            _stack.Push(new ArrayValue(array));
        }

        public void EndArray() {
            // On an empty stack, Peek itself throws InvalidOperationException.
            if(_stack.Peek().GetType() != typeof(ArrayValue)) throw new InvalidOperationException();
            _stack.Pop();
        }

        #endregion

        /// <summary>
        /// Common target for keys and values, so the builder feeds the top of the stack without
        /// knowing whether it is an object or an array.
        /// </summary>
        private interface IContainer {
            void PropertyKey(string key);
            void Value(object value);
        }

        private sealed class ArrayValue: IContainer {
            private readonly IList<object> _array;

            public ArrayValue(IList<object> array) { _array = array; }

            /// <summary>
            /// Arrays have no keys, so a key inside one is rejected.
            /// </summary>
            public void PropertyKey(string key) { throw new InvalidOperationException(); }

            public void Value(object value) { _array.Add(value); }
        }

        private sealed class DictionaryValue: IContainer {
            private          string                     _pendingKey;
            private readonly IDictionary<string, object> _dictionary;

            public DictionaryValue(IDictionary<string, object> dictionary) { _dictionary = dictionary; }

            private IDictionary<string, object> Dictionary {
                get { return _dictionary; }
            }

            public void PropertyKey(string key) {
                // Only one key may be pending: two keys in a row throw, as does a value with no
                // key, and a repeated key makes Dictionary.Add throw.
                if(_pendingKey != null) throw new InvalidOperationException();
                _pendingKey = key;
            }

            public void Value(object value) {
                if(_pendingKey == null) throw new InvalidOperationException();
                Dictionary.Add(_pendingKey, value);
                _pendingKey = null;
            }
        }
    }
}
