/*
 * Declares the request data shapes for the remote provider operations, each a subclass of
 * XmlDataTypeBase whose public readonly fields hold item wrappers built in its constructor. Each
 * wrapper registers with the object passed as this, so constructor order fixes the order of Read
 * and Write, while the public fields are what ToSchema reflects over. Element tags are the strings
 * passed to the constructors, not the field names. Classes with no fields read and write nothing,
 * and their schema is an executeData ElementType with an empty content model. RemotedGetSchema
 * adds nothing to its base, so indexing it with a name such as "GetList_Data" returns that class's
 * schema.
 */
namespace Microsoft.Provisioning.Providers.Remoting.Xml {
    //scaffolding
    public class RemotedGetSchema : RemotedGetSchemaBase
	{

	}
    // Operation Definition Classes Start Here:

    //XmlService-generated class CreateSite
    public class CreateSite_Data : XmlDataTypeBase {
		/// <summary>
		/// The seven required elements get minOccurs 1 in the schema, and each throws on Read or
		/// Write when absent from executeData.
		/// </summary>
		public readonly TextElement site;
		public readonly TextElement title;
		public readonly TextElement description;
		public readonly TextElement ownerLogin;
		public readonly TextElement ownerName;
		public readonly TextElement ownerEmail;
		/// <summary>
		/// Field lcid maps to the element tag LCID, so both the XML and the schema use the
		/// upper-case name.
		/// </summary>
		public readonly TextElement lcid;
		/// <summary>
		/// These three are optional. A missing element leaves the value untouched on Read and is
		/// created on Write only after the value has been set.
		/// </summary>
		public readonly OptionalTextElement webTemplate;
		public readonly OptionalTextElement portalUrl;
		public readonly OptionalTextElement portalName;

		/// <summary>
		/// Assignment order here is registration order, so Read handles site first and portalName
		/// last. A missing required element stops the pass before any later items.
		/// </summary>
		public CreateSite_Data() {
			site = new TextElement(this, "site");
			title = new TextElement(this, "title");
			description = new TextElement(this, "description");
			ownerLogin = new TextElement(this, "ownerLogin");
			ownerName = new TextElement(this, "ownerName");
			ownerEmail = new TextElement(this , "ownerEmail");
			lcid = new TextElement(this, "LCID");
			webTemplate = new OptionalTextElement(this, "webTemplate");
			portalUrl = new OptionalTextElement(this, "portalUrl");
			portalName = new OptionalTextElement(this, "portalName");
		}
	}

	//XmlService-generated class DeleteSite
	public class DeleteSite_Data : XmlDataTypeBase {
		/// <summary>
		/// The schema for this class is one textOnly declaration for site, followed by executeData
		/// requiring exactly one site element.
		/// </summary>
		public readonly TextElement site;

		public DeleteSite_Data() {
			site = new TextElement(this, "site");
		}
	}


	//XmlService-generated class RefreshConfigCache
	public class RefreshConfigCache_Data : XmlDataTypeBase {
		/// <summary>
		/// GUID is both the field name and the element tag.
		/// </summary>
		public readonly TextElement GUID;
		/// <summary>
		/// Held as text; BoolValue reads it as true only when it is exactly "1".
		/// </summary>
		public readonly TextElement adminGroupChanged;

		public RefreshConfigCache_Data() {
			GUID = new TextElement(this,"GUID");
			adminGroupChanged = new TextElement(this,"adminGroupChanged");
		}
	}

	//XmlService-generated class UpdateWebPermissions
	public class UpdateWebPermissions_Data : XmlDataTypeBase {}

	//XmlService-generated class SetListPermissions
	public class SetListPermissions_Data : XmlDataTypeBase {
		public readonly TextElement name;

		public SetListPermissions_Data() {
			name = new TextElement(this,"name");
		}
	}

    //XmlService-generated class GetPermissions
    public class GetPermissions_Data : XmlDataTypeBase {
        /// <summary>
        /// name and type are separate required elements, so both must be present in executeData.
        /// </summary>
        public readonly TextElement name;
        public readonly TextElement type;

        public GetPermissions_Data() {
            name = new TextElement(this,"name");
            type = new TextElement(this,"type");
        }
    }

	//XmlService-generated class EnumerateFolder
	public class EnumerateFolder_Data : XmlDataTypeBase {
		public readonly TextElement folderUrl;

		public EnumerateFolder_Data() {
			folderUrl = new TextElement(this,"folderUrl");
		}
	}

	//XmlService-generated class GetAttachments
	public class GetAttachments_Data : XmlDataTypeBase {
		public readonly TextElement list;
		/// <summary>
		/// Held as text; IntValue converts it, giving 0 while unset and throwing on non-numeric
		/// text.
		/// </summary>
		public readonly TextElement itemId;

		public GetAttachments_Data() {
			list = new TextElement(this,"list");
			itemId = new TextElement(this,"itemId");
		}
	}

	//XmlService-generated class GetList
	public class GetList_Data : XmlDataTypeBase {
		public readonly TextElement list;

		public GetList_Data() {
			list = new TextElement(this,"list");
		}
	}

	//XmlService-generated class GetLists
	public class GetLists_Data : XmlDataTypeBase {}

	//XmlService-generated class GetSite
	public class GetSite_Data : XmlDataTypeBase {}

	//XmlService-generated class GetSiteAndWeb
	public class GetSiteAndWeb_Data : XmlDataTypeBase {
		/// <summary>
		/// Output-only items never throw when missing. Write always creates site and web if they
		/// are absent, writing empty text when no value was set.
		/// </summary>
		public readonly OutputOnlyTextElement site;
		public readonly OutputOnlyTextElement web;

		public GetSiteAndWeb_Data() {
			site = new OutputOnlyTextElement(this,"site");
			web = new OutputOnlyTextElement(this,"web");
		}
	}

	//XmlService-generated class GetWeb
	public class GetWeb_Data : XmlDataTypeBase {}

	//XmlService-generated class QueryListItems
	public class QueryListItems_Data : XmlDataTypeBase {
		public readonly TextElement list;
		/// <summary>
		/// Stored as text like every item here; IntValue gives the number, or 0 while unset.
		/// </summary>
		public readonly TextElement rowLimit;

		public QueryListItems_Data() {
			list = new TextElement(this,"list");
			rowLimit = new TextElement(this,"rowLimit");
		}
	}

	//XmlService-generated class GetSiteTemplates
	public class GetSiteTemplates_Data : XmlDataTypeBase {
		/// <summary>
		/// The element tag is LCID, matching the tag used by CreateSite_Data.
		/// </summary>
		public readonly TextElement lcid;

		public GetSiteTemplates_Data() {
			lcid = new TextElement(this,"LCID");
		}
	}

	//XmlService-generated class AddGroup
	public class AddGroup_Data : XmlDataTypeBase {
		public readonly TextElement groupName;
		public readonly TextElement ownerId;
		public readonly TextElement ownerType;
		public readonly TextElement defaultUserLoginName;
		public readonly TextElement description;

		/// <summary>
		/// All five are required, so Read throws at the first absent one in this order.
		/// </summary>
		public AddGroup_Data() {
			groupName = new TextElement(this,"groupName");
			ownerId = new TextElement(this,"ownerId");
			ownerType = new TextElement(this,"ownerType");
			defaultUserLoginName = new TextElement(this,"defaultUserLoginName");
			description = new TextElement(this,"description");
		}
	}

	//XmlService-generated class GroupRole
	public class GroupRole_Data : XmlDataTypeBase {
		public readonly TextElement roleName;
		public readonly TextElement groupName;

		public GroupRole_Data() {
			roleName = new TextElement(this,"roleName");
			groupName = new TextElement(this,"groupName");
		}
	}

	//XmlService-generated class AddRole
	public class AddRole_Data : XmlDataTypeBase {
		public readonly TextElement roleName;
		public readonly TextElement description;
		/// <summary>
		/// permissionMask is kept as plain text with no numeric check on Read.
		/// </summary>
		public readonly TextElement permissionMask;

		public AddRole_Data() {
			roleName = new TextElement(this,"roleName");
			description = new TextElement(this,"description");
			permissionMask = new TextElement(this,"permissionMask");
		}
	}

	//XmlService-generated class RemoveGroup
	public class RemoveGroup_Data : XmlDataTypeBase {
		public readonly TextElement groupName;

		public RemoveGroup_Data() {
			groupName = new TextElement(this,"groupName");
		}
	}

	//XmlService-generated class RemoveRole
	public class RemoveRole_Data : XmlDataTypeBase {
		public readonly TextElement roleName;

		public RemoveRole_Data() {
			roleName = new TextElement(this,"roleName");
		}
	}

	//XmlService-generated class UserGroup
	public class UserGroup_Data : XmlDataTypeBase {
		public readonly TextElement groupName;

		public UserGroup_Data() {
			groupName = new TextElement(this,"groupName");
		}
	}

	//XmlService-generated class UserRole
	public class UserRole_Data : XmlDataTypeBase {
		public readonly TextElement roleName;

		public UserRole_Data() {
			roleName = new TextElement(this,"roleName");
		}
	}

	//XmlService-generated class GroupsFromRole
	public class GroupsFromRole_Data : XmlDataTypeBase {
		public readonly TextElement roleName;

		public GroupsFromRole_Data() {
			roleName = new TextElement(this,"roleName");
		}
	}

	//XmlService-generated class GroupsFromSite
	public class GroupsFromSite_Data : XmlDataTypeBase {}

	//XmlService-generated class Languages
	public class Languages_Data : XmlDataTypeBase {}

	//XmlService-generated class GroupsFromUser
	public class GroupsFromUser_Data : XmlDataTypeBase {
		public readonly TextElement userLoginName;

		public GroupsFromUser_Data() {
			userLoginName = new TextElement(this,"userLoginName");
		}
	}

	//XmlService-generated class GroupsFromWeb
	public class GroupsFromWeb_Data : XmlDataTypeBase {}

	//XmlService-generated class GroupInfo
	public class GroupInfo_Data : XmlDataTypeBase {}

	//XmlService-generated class RemoveUsersFromSite
	public class RemoveUsersFromSite_Data : XmlDataTypeBase {}


	//XmlService-generated class RemoveUserFromWeb
	public class RemoveUserFromWeb_Data : XmlDataTypeBase {
		public readonly TextElement userLoginName;

		public RemoveUserFromWeb_Data() {
			userLoginName = new TextElement(this,"userLoginName");
		}
	}

	//XmlService-generated class RolesFromGroup
	public class RolesFromGroup_Data : XmlDataTypeBase {
		public readonly TextElement groupName;

		public RolesFromGroup_Data() {
			groupName = new TextElement(this,"groupName");
		}
	}

	//XmlService-generated class RolesFromUser
	public class RolesFromUser_Data : XmlDataTypeBase {
		public readonly TextElement userLoginName;

		public RolesFromUser_Data() {
			userLoginName = new TextElement(this,"userLoginName");
		}
	}

	//XmlService-generated class RolesFromWeb
	public class RolesFromWeb_Data : XmlDataTypeBase {}

	//XmlService-generated class RoleInfo
	public class RoleInfo_Data : XmlDataTypeBase {}


	//XmlService-generated class UpdateGroup
	public class UpdateGroup_Data : XmlDataTypeBase {
		/// <summary>
		/// groupName and newGroupName are separate required elements, each with its own declaration
		/// in the schema.
		/// </summary>
		public readonly TextElement groupName;
		public readonly TextElement newGroupName;
		public readonly TextElement ownerId;
		public readonly TextElement ownerType;
		public readonly TextElement description;

		public UpdateGroup_Data() {
			groupName = new TextElement(this,"groupName");
			newGroupName = new TextElement(this,"newGroupName");
			ownerId = new TextElement(this,"ownerId");
			ownerType = new TextElement(this,"ownerType");
			description = new TextElement(this,"description");
		}
	}

	//XmlService-generated class UpdateRole
	public class UpdateRole_Data : XmlDataTypeBase {
		public readonly TextElement roleName;
		public readonly TextElement newRoleName;
		public readonly TextElement description;
		public readonly TextElement permissionMask;

		/// <summary>
		/// All four items are required, registered from roleName through permissionMask.
		/// </summary>
		public UpdateRole_Data() {
			roleName = new TextElement(this,"roleName");
			newRoleName = new TextElement(this,"newRoleName");
			description = new TextElement(this,"description");
			permissionMask = new TextElement(this,"permissionMask");
		}
	}

	//XmlService-generated class UpdateUser
	public class UpdateUser_Data : XmlDataTypeBase {
		public readonly TextElement loginName;
		public readonly TextElement name;
		public readonly TextElement email;
		public readonly TextElement notes;

		/// <summary>
		/// All four are required text elements, read and written in the order assigned here.
		/// </summary>
		public UpdateUser_Data() {
			loginName = new TextElement(this,"loginName");
			name = new TextElement(this,"name");
			email = new TextElement(this,"email");
			notes = new TextElement(this,"notes");
		}
	}

	//XmlService-generated class UsersFromRole
	public class UsersFromRole_Data : XmlDataTypeBase {
		public readonly TextElement roleName;

		public UsersFromRole_Data() {
			roleName = new TextElement(this,"roleName");
		}
	}

	//XmlService-generated class UsersFromWeb
	public class UsersFromWeb_Data : XmlDataTypeBase {}

	//XmlService-generated class UsersFromSite
	public class UsersFromSite_Data : XmlDataTypeBase {}

	//XmlService-generated class UserInfo
	public class UserInfo_Data : XmlDataTypeBase {}

	//XmlService-generated class UserLoginFromEmail
	public class UserLoginFromEmail_Data : XmlDataTypeBase {}

	//XmlService-generated class Webs
	public class Webs_Data : XmlDataTypeBase {}

	//XmlService-generated class GetListTemplates
	public class GetListTemplates_Data : XmlDataTypeBase {}

	//XmlService-generated class WebUrlFromPageUrl
	public class WebUrlFromPageUrl_Data : XmlDataTypeBase {
		/// <summary>
		/// Required input: Read throws when the element is missing.
		/// </summary>
		public readonly TextElement pageUrl;
		/// <summary>
		/// Output-only: Read skips it when missing, and Write adds it if absent.
		/// </summary>
		public readonly OutputOnlyTextElement siteUrl;

		public WebUrlFromPageUrl_Data() {
			pageUrl = new TextElement(this,"pageUrl");
			siteUrl = new OutputOnlyTextElement(this,"siteUrl");
		}
	}

	



}
