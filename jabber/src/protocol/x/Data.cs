/*
 * Wraps a jabber:x:data form: the form element with its type, title and instructions, its field
 * children and their option children. Fields and options are found by walking the direct child
 * nodes and keeping only those that are Field or Option objects. A field's values are its value
 * children. Val is a single-value view over Vals, and writing Vals replaces all value children in
 * place. AddField creates a field in the form's own document and appends it at the end.
 */
using System.Collections.Generic;
using System.Xml;

namespace jabber.protocol.x
{
    /// <summary>
    /// A jabber:x:data form.
    /// </summary>
    public class Data : Element
    {
        public Data(XmlDocument doc) : base("x", URI.XDATA, doc) { }

        public string Type { get { return GetAttribute("type"); } set { SetAttribute("type", value); } }
        public string Title { get { return GetElem("title"); } set { SetElem("title", value); } }
        public string Instructions { get { return GetElem("instructions"); } set { SetElem("instructions", value); } }

        public Field[] GetFields()
        {
            List<Field> fields = new List<Field>();
            // Only direct children count, in document order. An element named field that was not
            // created as a Field object is skipped.
            foreach (XmlNode n in ChildNodes)
                if (n is Field)
                    fields.Add((Field)n);
            return fields.ToArray();
        }

        public Field AddField(string var)
        {
            // The field is created in OwnerDocument, so it belongs to the same document as the
            // form. Appending it keeps the fields in the order of the AddField calls.
            Field f = new Field(OwnerDocument);
            f.Var = var;
            AppendChild(f);
            return f;
        }
    }

    public class Field : Element
    {
        public Field(XmlDocument doc) : base("field", URI.XDATA, doc) { }

        public string Var { get { return GetAttribute("var"); } set { SetAttribute("var", value); } }
        public string Label { get { return GetAttribute("label"); } set { SetAttribute("label", value); } }
        public string Type { get { return GetAttribute("type"); } set { SetAttribute("type", value); } }
        public string Desc { get { return GetElem("desc"); } set { SetElem("desc", value); } }
        /// <summary>
        /// Only the presence of a required child matters, and its content is ignored.
        /// </summary>
        public bool Required { get { return this["required", URI.XDATA] != null; } }

        public string Val
        {
            // A field with no value children gives null. A field with several values gives the
            // first one.
            get { string[] v = Vals; return v.Length == 0 ? null : v[0]; }
            // Null clears every value, and any other string leaves exactly one value.
            set { Vals = value == null ? new string[0] : new string[] { value }; }
        }

        public string[] Vals
        {
            get
            {
                List<string> vals = new List<string>();
                // This collects the text of every direct child whose local name is value, in
                // document order.
                foreach (XmlNode n in ChildNodes)
                    if (n.LocalName == "value")
                        vals.Add(n.InnerText);
                return vals.ToArray();
            }
            set
            {
                XmlElement e;
                // The indexer returns the first matching child, so it is looked up again after
                // each removal until none remain.
                while ((e = this["value", URI.XDATA]) != null)
                    RemoveChild(e);
                foreach (string v in value)
                    AppendChild(OwnerDocument.CreateElement("value", URI.XDATA)).InnerText = v;
            }
        }

        public Option[] GetOptions()
        {
            List<Option> opts = new List<Option>();
            foreach (XmlNode n in ChildNodes)
                if (n is Option)
                    opts.Add((Option)n);
            return opts.ToArray();
        }
    }

    public class Option : Element
    {
        public Option(XmlDocument doc) : base("option", URI.XDATA, doc) { }

        /// <summary>
        /// Option is read-only. Label gives an empty string when the attribute is missing, and Val
        /// reads the text of the value child.
        /// </summary>
        public string Label { get { return GetAttribute("label"); } }
        public string Val { get { return GetElem("value"); } }
    }
}
