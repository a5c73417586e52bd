/*
 * Keeps the per-column layout of list views as settings. Each Column holds a code, title,
 * visibility, width and display order, together with the defaults it was built with, and reads or
 * writes them as child elements of an XML element through Store. ColumnArray groups columns with a
 * pane height, copies its defaults on SetDefault, and moves order, visibility and widths between
 * the settings and a ListView. ColumnComparer sorts by Order for those transfers. ColumnEditor
 * lets two ListBoxes hide, show and reorder columns, then writes the result back with Commit.
 */
#region Basic using clauses
using System;
using System.Xml;
using System.Windows.Forms;
#endregion

namespace MpfDbView
{
	/// <summary>
	/// The ...Default fields are set only in the constructor, so SetDefault can always return the
	/// public fields to their starting values.
	/// </summary>
	public class Column
	{
		//
		// data members
		//
		private string	codeDefault;
		private string	titleDefault;
		private bool	visibleDefault;
		private int		widthDefault;
		private int		orderDefault;

		//
		// public data
		//
		public string	Code;
		public string	Title;
		public bool		Visible;
		public int		Width;
		public int		Order;

		//
		// construction
		//
		public Column(string strCode, string strTitle, bool bVisible, int iWidth, int iOrder)
		{
			codeDefault    = strCode;
			titleDefault   = strTitle;
			visibleDefault = bVisible;
			widthDefault   = iWidth;
			orderDefault   = iOrder;

			// The public fields start equal to the defaults; without this call they would stay
			// null or zero until someone called SetDefault.
			SetDefault();
		}


		//
		// methods
		//
		public void SetDefault()
		{
			Code    = codeDefault;
			Title   = titleDefault;
			Visible = visibleDefault;
			Width   = widthDefault;
			Order   = orderDefault;
		}


		/// <summary>
		/// Writes five child elements under xmlRoot. Visible becomes the text true or false and
		/// numbers use ToString, which is the form load parses back.
		/// </summary>
		public void save(XmlElement xmlRoot)
		{
			Store.addNode(xmlRoot, "code",    Code);
			Store.addNode(xmlRoot, "title",   Title);
			Store.addNode(xmlRoot, "visible", Store.text(Visible));
			Store.addNode(xmlRoot, "width",   Width.ToString());
			Store.addNode(xmlRoot, "order",   Order.ToString());
		}


		public void load(XmlElement xmlRoot)
		{
			// The current Code is the fallback, so a column element with a missing or empty code
			// counts as a match. Example: a stored code of name read into a Column whose Code is
			// value loads nothing, and every field keeps its current value.
			string	strCode  = Store.nodeString(xmlRoot, "code", Code);
			if (strCode == Code)
			{
				// only load attributes if code matches
				// this makes skew column count backwards compatible

				Code    = strCode;
				// Each field falls back to its current value when its node is missing, empty or
				// unparsable, so a partial element overrides only what it contains.
				Title   = Store.nodeString(xmlRoot, "title",   Title);
				Visible = Store.nodeBool(xmlRoot,   "visible", Visible);
				Width   = Store.nodeInt(xmlRoot,    "width",   Width);
				Order   = Store.nodeInt(xmlRoot,    "order",   Order);
			}
		}
	}



	//**********************************************************
	// ColumnComparer
	//**********************************************************

	public class ColumnComparer
		: System.Collections.IComparer
	{
		//
		// construction
		//
		private ColumnComparer()
		{
			// This class all static,
			// So make constructor private
		}


		/// <summary>
		/// Creates one shared comparer instance before first use; Sort hands it to Array.Sort.
		/// </summary>
		static ColumnComparer()
		{
			comparer = new ColumnComparer();
		}
		private static ColumnComparer comparer;


		//
		// methods
		//
		public int Compare(object x, object y)
		{
			// Sorts ascending by Order, and Array.Sort looks only at the sign. Example: Orders 3
			// and 1 give 2, so the second column sorts first.
			return ((Column)x).Order - ((Column)y).Order;
		}


		public static Column[] Sort(Column[] column)
		{
			// Clone copies the array but not the Column objects. The caller gets a sorted array
			// while Columns keeps its own order, and any field written through the result changes
			// the shared Column objects.
			Column[]	_column = (Column[])column.Clone();
			Array.Sort(_column, comparer);
			return _column;
		}
	}



	//**********************************************************
	// ColumnArray
	//**********************************************************

	public class ColumnArray
	{
		//
		// data members
		//
		private int			heightDefault;
		/// <summary>
		/// columnsDefault is kept as given and is only ever copied, so later edits to Columns leave
		/// the defaults intact.
		/// </summary>
		private Column[]	columnsDefault;

		//
		// public data
		//
		public int			Height;
		public Column[]		Columns;

		//
		// construction
		//
		public ColumnArray(int iHeight, Column[] columns)
		{
			// Height and Columns are not set here. SetDefault must run before save, load or the
			// ListView methods, because they all read Columns.
			heightDefault  = iHeight;
			columnsDefault = columns;
		}


		//
		// methods
		//
		public void SetDefault()
		{
			Height  = heightDefault;
			Columns = copyArray(columnsDefault);
		}


		/// <summary>
		/// Writes a new element named strNewName that holds a height node and one column element
		/// per entry, in array order rather than sorted by Order.
		/// </summary>
		public void save(XmlElement xmlRoot, string strNewName)
		{
			XmlDocument	xmlDoc   = xmlRoot.OwnerDocument;
			XmlElement	xmlChild = xmlDoc.CreateElement(strNewName);
			xmlRoot.AppendChild(xmlChild);

			Store.addNode(xmlChild, "height", Height.ToString());

			for (int i=0; i<Columns.Length; i++)
			{
				XmlElement xmlElement = xmlDoc.CreateElement("column");
				xmlChild.AppendChild(xmlElement);
				Columns[i].save(xmlElement);
			}
		}


		public void load(XmlElement xmlRoot, string strXPath)
		{
			if (xmlRoot != null)
			{
				XmlNode	xmlChild  = xmlRoot.SelectSingleNode(strXPath);
				
				if (xmlChild != null)
				{
					// load 'Height'
					Height = Store.nodeInt(xmlChild, "height", Height);

					// load 'Columns[i]'
					XmlNodeList xmlNodeList = xmlChild.SelectNodes("column");

					// Stored columns are applied by position only when their count equals the
					// current array length; otherwise every column keeps its present values,
					// though Height is still loaded. Example: three saved columns against four
					// defined ones loads none.
					if (xmlNodeList.Count == Columns.Length)
					{
						for (int i=0; i<xmlNodeList.Count; i++)
						{
							Columns[i].load((XmlElement)xmlNodeList[i]);
						}
					}
				}
			}
		}


		/// <summary>
		/// Builds default columns from the column elements of a description. A missing code or
		/// title becomes empty, visible defaults to true and width to -1. Order is the element's
		/// position, so three elements get 0, 1 and 2.
		/// </summary>
		public static Column[] loadDefault(XmlElement xmlRoot)
		{
			XmlNodeList	columnNodeList = xmlRoot.SelectNodes("column");
			Column[]	column         = new Column[columnNodeList.Count];

			for (int i=0; i<columnNodeList.Count; i++)
			{
				XmlElement	xmlColumn = (XmlElement)columnNodeList[i];

				string	strCode    = Store.nodeString(xmlColumn, "code",   "");
				string	strTitle   = Store.nodeString(xmlColumn, "title",  "");
				bool	bVisible   = Store.nodeBool(xmlColumn,   "visible", true);
				int		iWidth     = Store.nodeInt(xmlColumn,    "width",   -1);
				int		iOrder     = i;

				column[i] = new Column(strCode, strTitle, bVisible, iWidth, iOrder);
			}

			return column;
		}


		public void SaveColumns(ListView listView)
		{
			// sort Columns to allow match with listView order
			Column[] column = ColumnComparer.Sort(Columns);

			// record column widths
			int iIndex = 0;

			// ListView column iIndex belongs to the iIndex-th visible column in Order, the same
			// sequence RestoreColumns uses to build the headers, so hidden columns are skipped
			// without advancing iIndex. Example: Orders 0, 1 and 2 with column 1 hidden map view
			// columns 0 and 1 to Orders 0 and 2. Because the sorted array shares its Column
			// objects, the widths land in Columns.
			for (int i=0; i<column.Length; i++)
			{
				if (column[i].Visible)
				{
					column[i].Width = listView.Columns[iIndex].Width;
					iIndex += 1;
				}
			}
		}


		public void RestoreColumns(ListView listView)
		{
			// sort Columns to allow match with listView order
			Column[] columns = ColumnComparer.Sort(Columns);

			// rebuild columns for listView
			listView.SuspendLayout();
			// Drops every existing header and adds only the visible columns, in Order. The work
			// sits between SuspendLayout and ResumeLayout(false) so the headers are added as one
			// batch.
			listView.Columns.Clear();
			
			for (int i=0; i<columns.Length; i++)
			{
				if (columns[i].Visible)
				{
					ColumnHeader	columnHeader = new ColumnHeader();

					listView.Columns.Add(columnHeader);

					columnHeader.Text  = columns[i].Title;
					columnHeader.Width = columns[i].Width;
				}
			}

			listView.ResumeLayout(false);
		}

		/// <summary>
		/// Each copy is a new Column whose defaults are the source's current values, so a later
		/// SetDefault on a copy returns it to those values.
		/// </summary>
		private Column[] copyArray(Column[] src)
		{
			Column[] dst = new Column[src.Length];

			for (int i=0; i<src.Length; i++)
			{
				Column	column = src[i];
				dst[i] = new Column(
					column.Code,
					column.Title,
					column.Visible,
					column.Width,
					column.Order
				);
			}

			return dst;
		}
	}



	//**********************************************************
	// ColumnEditor
	//**********************************************************

	public class ColumnEditor
	{
		//
		// data members
		//
		private ColumnArray	column;
		/// <summary>
		/// listBoxAll holds the hidden columns and listBoxVisible the shown ones, in display order.
		/// Both hold Item wrappers around the same Column objects that column.Columns holds.
		/// </summary>
		private ListBox		listBoxAll;
		private ListBox		listBoxVisible;


		//
		// construction
		//
		public ColumnEditor(ColumnArray column, ListBox listBoxAll, ListBox listBoxVisible)
		{
			this.column         = column;
			this.listBoxAll     = listBoxAll;
			this.listBoxVisible = listBoxVisible;

			// Fills both boxes at once from the current Column values.
			loadControls();
		}

		//
		// methods
		//
		public void MoveToVisible()
		{
			// Moves the selected hidden item to the end of the visible list and selects it there.
			// If any hidden items remain, the hidden box selects its first one. The Column objects
			// do not change until Commit.
			if (listBoxAll.SelectedItem != null)
			{
				Item item = (Item)listBoxAll.SelectedItem;

				// remove item from column.listBoxAll
				listBoxAll.Items.Remove(item);

				// add item to listBoxVisible
				listBoxVisible.Items.Add(item);

				// restore selection
				if (listBoxAll.Items.Count > 0) listBoxAll.SelectedItem = listBoxAll.Items[0];
				listBoxVisible.SelectedItem = item;
			}
		}


		/// <summary>
		/// Does the reverse of MoveToVisible: the item goes to the end of the hidden list and is
		/// selected there.
		/// </summary>
		public void MoveToAll()
		{
			if (listBoxVisible.SelectedItem != null)
			{
				Item item = (Item)listBoxVisible.SelectedItem;

				// remove item from listBoxVisible
				listBoxVisible.Items.Remove(item);
				
				// add item to column.listBoxAll
				listBoxAll.Items.Add(item);

				// restore selection
				if (listBoxVisible.Items.Count > 0) listBoxVisible.SelectedItem = listBoxVisible.Items[0];
				listBoxAll.SelectedItem = item;
			}
		}


		/// <summary>
		/// Moves the selected visible item one place up by removing it and reinserting it at
		/// index-1; the top item stays where it is.
		/// </summary>
		public void MoveUp()
		{
			if (listBoxVisible.SelectedItem != null)
			{
				int iIndex = listBoxVisible.SelectedIndex;

				if (iIndex > 0)
				{
					Item item = (Item)listBoxVisible.SelectedItem;

					listBoxVisible.Items.Remove(item);
					listBoxVisible.Items.Insert(iIndex-1, item);
					listBoxVisible.SelectedItem = item;
				}
			}
		}


		public void MoveDown()
		{
			if (listBoxVisible.SelectedItem != null)
			{
				int iIndex = listBoxVisible.SelectedIndex;

				// The last item cannot move down, so nothing happens for it.
				if (iIndex < listBoxVisible.Items.Count-1)
				{
					Item item = (Item)listBoxVisible.SelectedItem;

					listBoxVisible.Items.Remove(item);
					listBoxVisible.Items.Insert(iIndex+1, item);
					listBoxVisible.SelectedItem = item;
				}
			}
		}


		/// <summary>
		/// Writes the boxes back into the shared Column objects. Hidden columns get Orders 0 to n-1
		/// in list order, and visible ones follow. Example: two hidden and three visible columns
		/// get Orders 0 and 1, then 2, 3 and 4, so sorting by Order yields the visible ones in
		/// their on-screen order.
		/// </summary>
		public void Commit()
		{
			int	iAllCount     = listBoxAll.Items.Count;
			int	iVisibleCount = listBoxVisible.Items.Count;

			for (int i=0; i<iAllCount; i++)
			{
				Column column = ((Item)listBoxAll.Items[i]).column;
				column.Visible = false;
				column.Order   = i;
			}

			for (int i=0; i<iVisibleCount; i++)
			{
				Column column = ((Item)listBoxVisible.Items[i]).column;
				column.Visible = true;
				column.Order   = iAllCount+i;
			}
		}


		public void Rollback()
		{
			loadControls();		// from Column, destroying any changes made
		}

		private void loadControls()
		{
			listBoxAll.Items.Clear();
			listBoxVisible.Items.Clear();

			// Sorting by Order lists each box's columns in the order they will appear.
			foreach (Column column in ColumnComparer.Sort(this.column.Columns))
			{
				if (column.Visible)
				{
					listBoxVisible.Items.Add(new Item(column));
				}
				else
				{
					listBoxAll.Items.Add(new Item(column));
				}
			}

			// set selection
			if (listBoxAll.Items.Count     > 0) listBoxAll.SelectedItem     = listBoxAll.Items[0];
			if (listBoxVisible.Items.Count > 0) listBoxVisible.SelectedItem = listBoxVisible.Items[0];
		}


		//**********************************************************
		// Item
		//**********************************************************
		private class Item
		{ 		
			//
			// construction
			//
			public Item(Column column)
			{
				this.column = column;
			}
			
			public Column	column;
		
			//
			// interface
			//
			public override string ToString()
			{
				// The ListBox shows this title for each entry because it displays items through
				// ToString. Commit reaches the Column through the public field.
				return column.Title;
			}
		}
	}
}
