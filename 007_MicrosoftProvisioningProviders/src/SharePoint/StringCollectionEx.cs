/*
 * Extends StringCollection with a case-insensitive position lookup and a copy that leaves out null
 * entries.
 */
using System.Collections.Specialized;
using Microsoft.Win32;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Xml.Schema;
using System;
using MSXML2;
using Microsoft.Provisioning.Providers;
using System.Web.Services.Protocols;
using MPFProviderLib;
using System.Web.Services;
using System.Web.Services.Description;
using System.Collections;
namespace Microsoft.Provisioning.Providers.SharePoint {
		public class StringCollectionEx: StringCollection {
				/// <summary>
				/// Shared by all instances; a CaseInsensitiveComparer made this way uses the
				/// culture current when it was created.
				/// </summary>
				private static CaseInsensitiveComparer comparer = new CaseInsensitiveComparer();
				public StringCollectionEx() {
				}
				#region Additional System.Collections.Specialized.StringCollectionEx support methods:

				/// <summary>
				/// Returns the first matching index or -1; for ["Web","web"] and "WEB" the result
				/// is 0.
				/// </summary>
				public int IndexOfCI(string target) {
						for (int count = this.Count, i = 0; i < count; i++) {
								if (comparer.Compare(target, this[i]) == 0) {
										return i;
								}
						}
						return -1;
				}
				/// <summary>
				/// Appends in order and keeps empty strings; destination is only touched when some
				/// item is non-null.
				/// </summary>
				public void AppendNonNulls(StringCollection destination) {
						for (int count = this.Count, i = 0; i < count; i++) {
								if (this[i] != null) {
										destination.Add(this[i]);
								}
						}
				}
				#endregion
		}
}
