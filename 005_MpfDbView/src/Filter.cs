/*
 * Builds a stack of filter rows from an XML field description and turns the user's choices into a
 * filter XML document. The Filter control owns the description and lays out FilterRow panels one
 * under another. Each row offers a field list, then a relation list and either an enum list or a
 * free text box, all driven by the type and enum sections of the description. Choosing a real
 * field in the last row appends a fresh empty row, so there is always one spare row at the bottom.
 * Valid runs each row's regular expression check, and Value asks every row in order to append an
 * element named by the field code whose text is the relation code followed by the value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;

namespace MpfDbView
{
    public class Filter : System.Windows.Forms.UserControl
    {
        #region FilterRow boilerplate
        /// <summary>
        /// One line of the filter: a panel holding the field, relation and value controls, which
        /// reads all its choices from the owning Filter's description document.
        /// </summary>
        private class FilterRow : System.Windows.Forms.Panel
        {
            #region Definitions
            /// <summary>
            /// Wraps one XML node of the description and reads its child elements on demand;
            /// ToString supplies the text the combo boxes show, and Code supplies the value written
            /// into the filter.
            /// </summary>
            private abstract class SelectItem
            {
                #region Ctor
                public SelectItem(XmlNode xmlNode) { _xmlNode = xmlNode; }
                #endregion
                #region Object override
                public override string ToString() { return nodeValue("title"); }
                #endregion
                #region Properties
                public string Code { get { return nodeValue("code"); } }
                #endregion
                #region Helpers
                /// <summary>
                /// Returns the inner text of the first node matching the XPath relative to the
                /// wrapped node, or an empty string when the wrapped node is null or nothing
                /// matches, so a Field built from null has an empty Code and an empty title.
                /// </summary>
                protected string nodeValue(string strXPath)
                {
                    if (_xmlNode != null)
                    {
                        XmlNode xmlNode = _xmlNode.SelectSingleNode(strXPath);
                        if (xmlNode != null)
                            return xmlNode.InnerText;
                    }
                    return "";
                }
                #endregion

                #region Attributes
                private XmlNode _xmlNode;
                #endregion
            }

            /// <summary>
            /// A field entry from /filter/fields/field; Type names an entry under types, Values
            /// names an enum, and the two defaults preselect the relation and the value when the
            /// field is chosen.
            /// </summary>
            private class Field: SelectItem
            {
                #region Ctor
                public Field(XmlNode xmlField): base(xmlField) { }
                #endregion
                #region Properties
                public string Type { get { return nodeValue("type"); } }
                public string RegExp { get { return nodeValue("regExp"); } }
                public string Values { get { return nodeValue("values"); } }
                public string DefaultRelation { get { return nodeValue("defaultRelation"); } }
                /// <summary>
                /// Passed through eval, so a date field's default may contain now(), which is
                /// replaced at each read by the current local time.
                /// </summary>
                public string DefaultValue { get { return eval(Type, nodeValue("defaultValue")); } }
                #endregion
                #region Helpers
                /// <summary>
                /// For date fields, replaces every now() with the current local time in the
                /// sortable yyyy-MM-ddTHH:mm:ss form, which MpfQuery later converts with SQL style
                /// 126; other types return the expression unchanged.
                /// </summary>
                private string eval(string strType, string strExpr)
                {
                    if (strType == "date")
                        return strExpr.Replace("now()", DateTime.Now.ToString("s"));
                    return strExpr;
                }
                #endregion
            }

            private class Relation: SelectItem
            {
                public Relation(XmlNode xmlRelation): base(xmlRelation) { }
            }

            private class EnumValue: SelectItem
            {
                public EnumValue(XmlNode xmlEnumValue): base(xmlEnumValue) { }
            }
            #endregion

            #region Ctor
            public FilterRow(Filter filter)
            {
                _filter = filter;
                initControls();
            }
            #endregion
            #region Public
            /// <summary>
            /// Appends this row's condition to the filter root as an element named by the field
            /// code, whose text is the relation code directly followed by the value code or the
            /// typed text; for example relation code CT and text abc give CTabc. A row with nothing
            /// selected, or with the empty placeholder field, adds nothing. The value comes from
            /// the enum combo when it is visible and from the text box otherwise.
            /// </summary>
            public void AddValue(XmlDocument xmlFilter)
            {
                Field field = (Field) comboBoxField.SelectedItem;
                if (field != null)
                {
                    string strField = field.Code;
                    if (strField != "")
                    {
                        string strRelation = ((Relation) comboBoxRelation.SelectedItem).Code;
                        string strValue = comboBoxValue.Visible
                            ? ((EnumValue) comboBoxValue.SelectedItem).Code
                            : textBoxValue.Text;
                        XmlElement xmlElement = xmlFilter.CreateElement(strField);
                        xmlElement.AppendChild(xmlFilter.CreateTextNode(strRelation + strValue));
                        xmlFilter.DocumentElement.AppendChild(xmlElement);
                    }
                }
            }
            /// <summary>
            /// Checks typed text against the field's regExp when the text box is in use; enum
            /// choices and fields without a pattern always pass. On a mismatch it shows a message,
            /// moves focus to the text box and returns false. Regex.Match finds the pattern
            /// anywhere in the text unless the pattern itself is anchored.
            /// </summary>
            public bool Valid()
            {
                if (textBoxValue.Visible)
                {
                    string strPattern = ((Field) comboBoxField.SelectedItem).RegExp;
                    if (strPattern != "")
                    {
                        Regex regex = new Regex(strPattern);
                        Match match = regex.Match(textBoxValue.Text);
                        if (!match.Success)
                        {
                            MessageBox.Show(Form.ActiveForm, "Entered value does not pass validation test", "Filter Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            textBoxValue.Focus();
                            return false;
                        }
                    }
                }
                return true;
            }
            #endregion
            #region Init display
            /// <summary>
            /// Creates the four controls at fixed pixel positions; the enum combo and the text box
            /// share one spot at x 273, and setControls shows only one of them. The relation and
            /// value controls start hidden and disabled until a field is chosen.
            /// </summary>
            private void initControls()
            {
                comboBoxField = new ComboBox();
                comboBoxRelation = new ComboBox();
                comboBoxValue = new ComboBox();
                textBoxValue = new TextBox();

                SuspendLayout();
                
                Controls.AddRange(new Control[] { comboBoxField, comboBoxRelation, comboBoxValue, textBoxValue });

                Size = new Size(630, iRowHeight);

                comboBoxField.DropDownStyle = ComboBoxStyle.DropDownList;
                comboBoxField.Location = new Point(5, 3);
                comboBoxField.Size = new Size(152, 21);
                // SelectionChangeCommitted fires for choices the user makes, not for SelectedItem
                // set in code.
                comboBoxField.SelectionChangeCommitted += new EventHandler(OnFieldSelected);
                comboBoxField.IntegralHeight = true;
                initFieldList();

                comboBoxRelation.DropDownStyle = ComboBoxStyle.DropDownList;
                comboBoxRelation.Location = new Point(163, 3);
                comboBoxRelation.Size = new Size(104, 21);
                comboBoxRelation.Visible = false;
                comboBoxRelation.Enabled = false;

                comboBoxValue.DropDownStyle = ComboBoxStyle.DropDownList;
                comboBoxValue.Location = new Point(273, 3);
                comboBoxValue.Size = new Size(200, 21);
                comboBoxValue.Visible = false;
                comboBoxValue.Enabled = false;

                textBoxValue.Location = new Point(273, 3);
                textBoxValue.Size = new Size(328, 21);
                textBoxValue.Visible = false;
                textBoxValue.Enabled = false;

                ResumeLayout(true);
            }

            /// <summary>
            /// Fills the field list with an empty placeholder first, built from a null node so its
            /// code is empty, followed by one entry per described field. The drop-down shows at
            /// most iMaxComboHeight items: with 5 fields it shows 6, and with 50 it shows 32.
            /// </summary>
            private void initFieldList()
            {
                comboBoxField.Items.Clear();
                XmlNodeList xmlFields = _filter.xmlFieldDescription.SelectNodes("/filter/fields/field");
                comboBoxField.Items.Add(new Field(null));
                for (int i = 0; i < xmlFields.Count; i++)
                    comboBoxField.Items.Add(new Field(xmlFields[i]));
                comboBoxField.MaxDropDownItems = Math.Min(comboBoxField.Items.Count, iMaxComboHeight);
            }

            /// <summary>
            /// Rebuilds the row's relation and value controls, and only when a real field was
            /// chosen asks the Filter to add a new row, which it does only if this row is the last
            /// one.
            /// </summary>
            private void OnFieldSelected(object sender, System.EventArgs e)
            {
                SuspendLayout();
                if (setControls())
                    _filter.expand(this);
                ResumeLayout(false);
            }

            /// <summary>
            /// Same lookup as SelectItem.nodeValue for nodes that are not wrapped in an item: an
            /// empty string for a null node or when nothing matches.
            /// </summary>
            private string nodeValue(XmlNode xmlNode, string strXPath)
            {
                if (xmlNode != null)
                {
                    XmlNode xmlValue = xmlNode.SelectSingleNode(strXPath);
                    if (xmlValue != null)
                        return xmlValue.InnerText;
                }
                return "";
            }

            /// <summary>
            /// Shows the controls that fit the chosen field and returns whether a real field is
            /// chosen. The placeholder hides and disables everything and returns false. Otherwise
            /// the field's type entry is looked up by name under types, and its relations fill the
            /// relation list. The type's input element then decides the value control: select fills
            /// the enum combo from the enum named by the field's values, and anything else shows
            /// the text box seeded with the default value.
            /// </summary>
            private bool setControls()
            {
                Field field = (Field) comboBoxField.SelectedItem;
                string strField = field.Code;
                if (strField == "")
                {
                    comboBoxRelation.Visible = false;
                    comboBoxRelation.Enabled = false;
                    comboBoxValue.Visible = false;
                    comboBoxValue.Enabled = false;
                    textBoxValue.Visible = false;
                    textBoxValue.Enabled = false;
                    return false;
                }

                XmlElement xmlFilter = _filter.xmlFieldDescription.DocumentElement;
                // The type entry supplies both the relation list and the input kind for every
                // field that names it.
                XmlNode xmlType = xmlFilter.SelectSingleNode(string.Format("types/type[name='{0}']", field.Type));
                
                comboBoxRelation.Visible = true;
                comboBoxRelation.Enabled = true;
                comboBoxRelation.Items.Clear();
                string strDefaultRelation = field.DefaultRelation;
                Relation defaultRelation = null;
                XmlNodeList xmlRelations = xmlType.SelectNodes("relations/relation");
                for (int i = 0; i < xmlRelations.Count; i++)
                {
                    Relation r = new Relation(xmlRelations[i]);
                    comboBoxRelation.Items.Add(r);
                    if (r.Code == strDefaultRelation)
                        defaultRelation = r;
                }
                comboBoxRelation.MaxDropDownItems = Math.Min(comboBoxRelation.Items.Count, iMaxComboHeight);
                // Preselects the relation whose code equals the field's defaultRelation, or the
                // first relation when none matches or no default is given.
                comboBoxRelation.SelectedItem = (defaultRelation != null)
                    ? defaultRelation
                    : comboBoxRelation.Items[0];
                
                comboBoxValue.Items.Clear();
                string strType = nodeValue(xmlType, "input");
                comboBoxValue.Items.Clear();
                string strDefaultValue = field.DefaultValue;
                if (strType == "select")
                {
                    comboBoxValue.Visible = true;
                    comboBoxValue.Enabled = true;
                    textBoxValue.Visible = false;
                    textBoxValue.Enabled = false;
 
                    XmlNodeList xmlValues = xmlFilter.SelectNodes(string.Format("enums/enum[name='{0}']/values/value", field.Values));
                    EnumValue defaultValue = null;
                    for (int i = 0; i < xmlValues.Count; i++)
                    {
                        EnumValue e = new EnumValue(xmlValues[i]);
                        comboBoxValue.Items.Add(e);
                        if (e.Code == strDefaultValue)
                            defaultValue = e;
                    }
                    comboBoxValue.MaxDropDownItems = Math.Min(comboBoxValue.Items.Count, iMaxComboHeight);
                    // As with relations, the default value is matched by code, and the first enum
                    // value is used otherwise.
                    comboBoxValue.SelectedItem = (defaultValue != null)
                        ? defaultValue
                        : comboBoxValue.Items[0];
                }
                else
                {
                    comboBoxValue.Visible = false;
                    comboBoxValue.Enabled = false;
                    textBoxValue.Visible = true;
                    textBoxValue.Enabled = true;
                    // A text field starts with its default, so a date field using now() shows the
                    // time at the moment the field was picked.
                    textBoxValue.Text = strDefaultValue;
                }
                return true;
            }
            #endregion

            #region Attributes
            private Filter _filter;
            private ComboBox
                comboBoxField,
                comboBoxRelation,
                comboBoxValue;
            private TextBox
                textBoxValue;
            #endregion
        }
        #endregion
        #region Ctor
        /// <summary>
        /// Keeps the description document for every row to read and starts with a single empty row.
        /// </summary>
        public Filter(XmlDocument xmlFieldDescription)
        {
            this.xmlFieldDescription = xmlFieldDescription;

            SuspendLayout();

            addRow();

            ResumeLayout(false);
        }
        #endregion
        #region Public
        /// <summary>
        /// Builds a new filter document on each read: an empty filter root, then one element per
        /// row that has a real field, in row order. Two rows on the same field yield two sibling
        /// elements with the same name.
        /// </summary>
        public XmlDocument Value
        {
            get
            {
                XmlDocument xmlFilter = new XmlDocument();
                xmlFilter.LoadXml("<filter/>");
                for (int i = 0; i < Controls.Count; i++)
                    ((FilterRow) Controls[i]).AddValue(xmlFilter);
                return xmlFilter;
            }
        }
        /// <summary>
        /// Stops at the first row that fails, so only that row's message is shown.
        /// </summary>
        public bool Valid()
        {
            for (int i = 0; i < Controls.Count; i++)
                if (!((FilterRow) Controls[i]).Valid()) return false;
            return true;
        }
        #endregion
        #region Public
        /// <summary>
        /// Removes every row and starts again with one empty row.
        /// </summary>
        public void Clear()
        {
            SuspendLayout();
            while (Controls.Count > 0) Controls[0].Dispose(); // a disposed row leaves Controls
            addRow();
            ResumeLayout(false);
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Places the new row under the existing ones by using the row count before adding it, so
        /// the third row (count 2) lands at y 56. TabIndex takes the count after adding, so rows
        /// are tabbed through from top to bottom starting at 1.
        /// </summary>
        private void addRow()
        {
            FilterRow filterRow = new FilterRow(this);
            filterRow.Location = new System.Drawing.Point(0, iRowHeight * Controls.Count);
            Controls.Add(filterRow);
            filterRow.TabIndex = Controls.Count;
        }

        /// <summary>
        /// Adds a row only when the changed row is the bottom one, so choosing a field in an
        /// earlier row never adds another spare row.
        /// </summary>
        private void expand(FilterRow rowChanged)
        {
            if (Controls[Controls.Count - 1] == rowChanged)
            {
                SuspendLayout();
                addRow();
                ResumeLayout(false);
            }
        }
        #endregion

        #region Constants
        /// <summary>
        /// Row pitch in pixels, used both for each panel's height and for the vertical offset of
        /// each new row.
        /// </summary>
        private const int iRowHeight = 28;
        /// <summary>
        /// Upper bound on MaxDropDownItems for every combo box.
        /// </summary>
        private const int iMaxComboHeight = 32;
        #endregion
        #region Attributes
        /// <summary>
        /// Field description shared by all rows; FilterRow reads fields, types and enums from it
        /// through its owning Filter.
        /// </summary>
        private XmlDocument xmlFieldDescription;
        #endregion
    }
}
