/*
 * Holds a tree of text lines that renders itself with one tab of indentation per level of depth.
 */
using System.Collections.Generic;
using System.Text;

namespace Foundation.Diagnostics.Gatherers {
    public class LevelElement {
        readonly string _value;
        readonly List<LevelElement> _subElements;

        public LevelElement(string value) {
            this._subElements = new List<LevelElement>();
            this._value = value;
        }

        /// <summary>
        /// Lets a plain string be passed wherever an element is expected, for example
        /// AddSubElement("Id: 5").
        /// </summary>
        public static implicit operator LevelElement(string value) {
            return new LevelElement(value);
        }

        public void AddSubElement(LevelElement element) {
            this._subElements.Add(element);
        }

        public override string ToString() {
            var sb = new StringBuilder();
            PrintSubElement(this, 0, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Renders depth-first, each parent before its children. A root "svc" with the child
        /// "ServiceState: Running" renders as "svc" and then a tab plus "ServiceState: Running",
        /// each followed by Environment.NewLine.
        /// </summary>
        static void PrintSubElement(LevelElement element, int level, StringBuilder sb) {
            sb.Append('\t', level);
            sb.AppendLine(element._value);

            foreach (var subElement in element._subElements) {
                PrintSubElement(subElement, level + 1, sb);
            }
        }
    }
}
