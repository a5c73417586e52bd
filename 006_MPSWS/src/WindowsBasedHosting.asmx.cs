/*
 * Exposes hosting provisioning operations as SOAP web methods, each of which turns its string
 * parameters into an XML request document and passes it on. Every method follows the same path. A
 * new Utilities instance builds a base request from the "Windows-based Hosting" namespace and the
 * method's own name. The method then fills the request/data element with child elements made from
 * its parameters, or with elements copied from XML fragments the caller supplies. If
 * sendCredentials is true it attaches basic-auth credentials, and it returns the string that
 * SubmitRequest produces. No catch blocks exist, so argument checks, XML parse errors and
 * submission failures all propagate out of the web method to the SOAP caller.
 */
namespace MPSWS {
    using System;
    using System.ComponentModel;
    using System.Web;
    using System.Xml;
    using System.Collections;
    using System.Text;
    using System.Web.Services;


    /// <summary>
    /// Exposes MPS Managed Web Hosting functionality as a SOAP web service.
    /// Serves as the SOAP endpoint for all the MPS web services. 
    /// The web methods exposed link to implementation sections in MPF API.
    /// </summary>
    [WebService(
    Namespace="http://provisioning.microsoft.com/webservices",
    Name = "WindowsBasedHosting",
    Description="Web service exposing methods of MPS Managed Web Hosting namespace"
    )
    ]
    public class WindowsBasedHosting : System.Web.Services.WebService
    {
        /// <summary>
        /// Designer component container; Dispose releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// A public parameterless constructor is what the ASP.NET web service runtime needs to
        /// create the class; it only runs the designer initialisation hook.
        /// </summary>
        public WindowsBasedHosting() {

	    // InitializeComponent has an empty body, so construction sets up no state, and every web
	    // method creates all the objects it uses for each call.
	    InitializeComponent();

	}

        /// <summary>
        /// Builds a CreateResellerOrganization request. name, container and
        /// preferredDomainController are always sent, while the properties fragment and description
        /// are added only when their strings are non-empty. propertiesXmlString and description
        /// must not be null, because reading Length on a null string throws NullReferenceException
        /// before anything is submitted.
        /// </summary>
        [WebMethod(
        Description="Creates a reseller organization."
        )]
        public string CreateResellerOrganization(string orgName, string container,
        string description, string propertiesXmlString, string preferredDomainController,
        bool sendCredentials) {

            // Each call gets its own Utilities instance and request document; nothing is stored on
            // the service object between calls.
            Utilities utilities = new Utilities();
            // The first argument is the hosting namespace string and the second is the operation
            // name. Every web method here passes this same namespace together with its own method
            // name.
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "CreateResellerOrganization");
            // All request content goes beneath request/data, so every later AddNode and
            // AppendChild in this method targets this node.
            XmlNode node = requestDoc.SelectSingleNode("request/data");
            //Used to load up props.
            XmlDocument xmlDoc = new XmlDocument();
            // With the resolver turned off, Load does not fetch external DTDs or entities that the
            // caller's properties XML refers to.
            xmlDoc.XmlResolver = null;
            
            // The finally block only clears local references and has no catch, so any exception
            // from adding nodes, parsing or submitting propagates to the caller.
            try {
                utilities.AddNode(node, "name", orgName);
                utilities.AddNode(node, "container", container);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                // Get properties node, so we can append it to the request.
                if(propertiesXmlString.Length > 0) {
                    // The fragment must be well-formed XML with a single root element; otherwise
                    // Load throws XmlException and no request is submitted.
                    xmlDoc.Load(new System.IO.StringReader(propertiesXmlString));
                    // Only a root element named exactly properties matches this path. Any other
                    // root makes SelectSingleNode return null, and the ImportNode call then
                    // throws.
                    XmlNode properties = xmlDoc.SelectSingleNode("properties");
                    // A node owned by another XmlDocument cannot be appended to requestDoc
                    // directly, so ImportNode with deep set to true first copies the element and
                    // its whole subtree into requestDoc.
                    XmlNode importNode = requestDoc.ImportNode(properties, true);
                    // AppendChild adds the copy as the last child of request/data at this point,
                    // so it comes after the three elements added above.
                    node.AppendChild(importNode);
                }

                // Description is optional. An empty string leaves the description element out of
                // the request rather than sending it empty.
                if(description.Length > 0) {
                    utilities.AddNode(node, "description", description);
                }
                
                if(sendCredentials) {
                    // Credentials are attached after all data elements are in place and just
                    // before submission; every web method in this class uses this order.
                    utilities.AddBasicAuth(requestDoc);
                }

                // The web method's result is exactly the string that SubmitRequest returns;
                // nothing here inspects or changes it.
                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }

        /// <summary>
        /// Deletes an organization identified by its LDAP path. org and preferredDomainController
        /// are always sent, and neither string is length-checked, so empty values reach AddNode
        /// unchanged.
        /// </summary>
        [WebMethod(
        Description="Deletes an organization."
        )]
        public string DeleteOrganization(string orgLdapPath, string preferredDomainController,
        bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "DeleteOrganization");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                // The LDAP path goes in an element named org, the same name the plan, web site,
                // SharePoint, database and DNS methods below use for the customer path.
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                // The submission result is returned unchanged, as in every other web method here.
                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }

        /* CustomerOrganization */

        [WebMethod(
        Description="Creates a customer organization."
        )]
        public string CreateCustomerOrganization(string orgName, string container,
        string description, string propertiesXmlString, string preferredDomainController,
        bool sendCredentials) {

            // Builds the same request as CreateResellerOrganization: name, container,
            // preferredDomainController, an optional properties fragment and an optional
            // description. Only the operation name passed to BuildBaseRequest differs.
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "CreateCustomerOrganization");
            XmlNode node = requestDoc.SelectSingleNode("request/data");
            //Used to load up props.
            XmlDocument xmlDoc = new XmlDocument();
            // The resolver is turned off before the properties string is parsed, as in every other
            // method that loads caller XML.
            xmlDoc.XmlResolver = null;
            
            try {
                utilities.AddNode(node, "name", orgName);

                utilities.AddNode(node, "container", container);

                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                // Get properties node, so we can append it to the request.
                if(propertiesXmlString.Length > 0) {
                    // An empty propertiesXmlString skips parsing entirely; a null one has already
                    // thrown NullReferenceException at the Length check.
                    xmlDoc.Load(new System.IO.StringReader(propertiesXmlString));
                    XmlNode properties = xmlDoc.SelectSingleNode("properties");
                    XmlNode importNode = requestDoc.ImportNode(properties, true);
                    // The imported properties subtree is appended after name, container and
                    // preferredDomainController, and before any description.
                    node.AppendChild(importNode);
                }

                if(description.Length > 0) {
                    utilities.AddNode(node, "description", description);
                }
                
                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }

        /// <summary>
        /// Creates a user. container, userPrincipalName, newPassword and preferredDomainController
        /// are always sent. sAMAccountName, givenName, sn, initials, displayName, description and
        /// isAdmin are each added only when their string is non-empty, and the properties fragment
        /// follows last.
        /// </summary>
        [WebMethod(
        Description="Creates a new user within a specified organization."
        )]
        public string CreateUser(string container, string userPrincipalName,
        string newPassword, string preferredDomainController, string sAMAccountName,
        string givenName, string sn, string initials, string displayName,
        string description, string propertiesXMLString, string isAdmin,
        bool sendCredentials)
        {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "CreateUser");
            XmlNode node = requestDoc.SelectSingleNode("request/data");
            //Used to load up props.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            try {
                utilities.AddNode(node, "container", container);
                utilities.AddNode(node, "userPrincipalName", userPrincipalName);
                // The password is a required element with no empty check, unlike the optional
                // fields further down.
                utilities.AddNode(node, "newPassword", newPassword);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                // Each optional field is tested on its own. For example, givenName "X" with sn ""
                // produces a givenName element and no sn element. Every one of these strings must
                // be non-null, because Length is read on each.
                if(sAMAccountName.Length > 0) utilities.AddNode(node, "sAMAccountName", sAMAccountName);
                if(givenName.Length > 0) utilities.AddNode(node, "givenName", givenName);
                if(sn.Length > 0) utilities.AddNode(node, "sn", sn);
                if(initials.Length > 0) utilities.AddNode(node, "initials", initials);
                if(displayName.Length > 0) utilities.AddNode(node, "displayName", displayName);
                if(description.Length > 0) utilities.AddNode(node, "description", description);
                // isAdmin is taken as a string rather than a bool. When present it is added as an
                // element, and its value is not checked here.
                if(isAdmin.Length > 0) utilities.AddNode(node, "isAdmin", isAdmin);

                // Get properties node, so we can append it to the request.
                if(propertiesXMLString.Length > 0) {
                    // The properties fragment is parsed only after all scalar fields have been
                    // added, so a malformed fragment throws XmlException after the document has
                    // been partly built but before anything is submitted.
                    xmlDoc.Load(new System.IO.StringReader(propertiesXMLString));
                    XmlNode properties = xmlDoc.SelectSingleNode("properties");
                    XmlNode importNode = requestDoc.ImportNode(properties, true);
                    // Appending at this point puts properties after every optional scalar field
                    // that was added.
                    node.AppendChild(importNode);
                }

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                // The operation's result string from SubmitRequest is returned unchanged.
                return utilities.SubmitRequest(requestDoc);
            }
            finally {
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Deletes a user identified by path. The value goes in an element named path, not org, and
        /// it is sent together with preferredDomainController, with no checks on either.
        /// </summary>
        [WebMethod(
        Description="Deletes a user."
        )]
        public string DeleteUser(string path, string preferredDomainController,
        bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "DeleteUser");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                // No Length check is made, so an empty path is passed to AddNode as it is.
                utilities.AddNode(node, "path", path);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


    /* Service Plans & Service Plan Features */

        [WebMethod(
        Description="Adds valid service plans to a customer organizational unit and reserves any resources as necessary."
        )]
        public string AddPlansToCustomer(string orgLdapPath, string plansXmlString,
        string preferredDomainController, bool sendCredentials) {
            // Attaches service plans to a customer. org and preferredDomainController are always
            // sent, followed by a plans fragment when plansXmlString is non-empty. An empty plans
            // string still submits a request, only without a plans element.
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "AddPlansToCustomer");
            XmlNode node = requestDoc.SelectSingleNode("request/data");
            //Used to load up props.
            XmlDocument xmlDoc = new XmlDocument();
            // The parser document is created and set up even when no plans string is given; it is
            // used only inside the branch below.
            xmlDoc.XmlResolver = null;

            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                    // Get plans node, so we can append it to the request.
                if(plansXmlString.Length > 0) {
                    xmlDoc.Load(new System.IO.StringReader(plansXmlString));
                    // The fragment's root element must be named plans. For example, a string whose
                    // root is plan (singular) makes this lookup return null, and the import on the
                    // next line throws.
                    XmlNode plans = xmlDoc.SelectSingleNode("plans");
                    XmlNode importNode = requestDoc.ImportNode(plans, true);
                    node.AppendChild(importNode);
                }

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                // The submission result is returned to the SOAP caller unchanged.
                return utilities.SubmitRequest(requestDoc);
            }
            finally {
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Defines a plan. planName, planTypeName, planDescription and preferredDomainController
        /// are always sent. Up to two fragments follow, categories first and then features, and
        /// each is parsed into its own XmlDocument.
        /// </summary>
        [WebMethod(
        Description="Adds valid service plan and features."
        )]
        public string CreatePlan(string preferredDomainController, string planName,
        string planTypeName, string planDescription, string planCategoriesXmlString,
        string planFeaturesXmlString, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "CreatePlan");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);
                utilities.AddNode(node, "planName", planName);
                utilities.AddNode(node, "planTypeName", planTypeName);
                // planDescription is sent even when empty, since there is no Length check on it.
                utilities.AddNode(node, "planDescription", planDescription);

                // Categories node
                if(planCategoriesXmlString.Length > 0) {
                    // A separate parser document for each fragment keeps the two Load calls
                    // independent. Each one has external resolution turned off before loading.
                    XmlDocument categoriesXmlDoc = new XmlDocument();
                    categoriesXmlDoc.XmlResolver = null;
                    categoriesXmlDoc.Load(new System.IO.StringReader(planCategoriesXmlString));
                    // The categories fragment's root must be named planCategories; any other root
                    // gives null and the import throws.
                    XmlNode newNode = categoriesXmlDoc.SelectSingleNode("planCategories");
                    XmlNode importNode = requestDoc.ImportNode(newNode, true);
                    node.AppendChild(importNode);
                }

                //Features
                if(planFeaturesXmlString.Length > 0) {
                    XmlDocument featuresXmlDoc = new XmlDocument();
                    featuresXmlDoc.XmlResolver = null;
                    featuresXmlDoc.Load(new System.IO.StringReader(planFeaturesXmlString));
                    // The features fragment's root must be named planFeatures. Because it is
                    // appended after the categories copy, features always follows categories when
                    // both are given.
                    XmlNode features = featuresXmlDoc.SelectSingleNode("planFeatures");
                    XmlNode importFeaturesNode = requestDoc.ImportNode(features, true);
                    node.AppendChild(importFeaturesNode);
                }

                // Credentials are added only after both optional fragments are in place.
                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);
            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Disables a plan identified only by planName. It builds the same two elements as
        /// EnablePlan and differs only in the operation name.
        /// </summary>
        [WebMethod(
        Description="Disables a service plan."
        )]
        public string DisablePlan(string preferredDomainController, string planName, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "DisablePlan");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);
                // The plan is identified by name only; an empty name is not rejected here.
                utilities.AddNode(node, "planName", planName);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);
            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }

        /// <summary>
        /// Enables a plan. It sends the same preferredDomainController and planName elements as
        /// DisablePlan under the EnablePlan operation.
        /// </summary>
        [WebMethod(
        Description="Enables a service plan."
        )]
        public string EnablePlan(string preferredDomainController, string planName, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "EnablePlan");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);
                utilities.AddNode(node, "planName", planName);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                // The result string is returned unchanged.
                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }



        /// <summary>
        /// Removes plans from a customer, using the same element names and the same optional plans
        /// fragment as AddPlansToCustomer. Here the parser document is created inside the branch,
        /// so no parser is allocated when plansXmlString is empty.
        /// </summary>
        [WebMethod(
        Description="Removes service plans from a customer org unit and releases any resources as necessary."
        )]
        public string RemovePlansFromCustomer(string orgLdapPath,
        string plansXmlString, string preferredDomainController, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "RemovePlansFromCustomer");
            XmlNode node = requestDoc.SelectSingleNode("request/data");
            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                // Get plans node, so we can append it to the request.
                if(plansXmlString.Length > 0) {
                    // The document exists only within this branch, and its resolver is turned off
                    // before Load.
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(new System.IO.StringReader(plansXmlString));
                    // The root element must be named plans, as in AddPlansToCustomer; any other
                    // root makes the import throw.
                    XmlNode plans = xmlDoc.SelectSingleNode("plans");
                    XmlNode importNode = requestDoc.ImportNode(plans, true);
                    node.AppendChild(importNode);
                }

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Lists the plans of one customer using org and preferredDomainController. Unlike
        /// QueryServicesByCustomer, it does not reject an empty orgLdapPath.
        /// </summary>
        [WebMethod(
        Description="Returns a list of plans for a specific customer."
        )]
        public string QueryCustomerPlans(string orgLdapPath,
        string preferredDomainController, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "QueryCustomerPlans");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                // The returned string is whatever SubmitRequest produced for the query.
                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Lists plans. preferredDomainController is always sent, and the three filters are each
        /// optional. For example, planTypeName "P", statusTypeName "" and categoryName "C" produce
        /// planTypeName and categoryName elements only. When all three are empty, only
        /// preferredDomainController is sent.
        /// </summary>
        [WebMethod(
        Description="Returns a list of plans."
        )]
        public string QueryPlans(string planTypeName, string statusTypeName,
        string categoryName, string preferredDomainController, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "QueryPlans");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                // All three filter strings must be non-null, because Length is read on each one.
                if(planTypeName.Length > 0) utilities.AddNode(node, "planTypeName", planTypeName);
                if(statusTypeName.Length > 0) utilities.AddNode(node, "statusTypeName", statusTypeName);
                if(categoryName.Length > 0) utilities.AddNode(node, "categoryName", categoryName);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);
            }
            finally {
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Lists the plans and provisioned services of one customer. It is one of two methods here
        /// that refuse an empty organization path.
        /// </summary>
        [WebMethod(
        Description="Returns a list of plans and provisioned services for a customer."
        )]
        public string QueryServicesByCustomer(string orgLdapPath, string preferredDomainController,
        bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "QueryServicesByCustomer");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                // This check runs before any element is added, so an empty path fails without
                // building or submitting anything. A null path throws NullReferenceException
                // instead of this message.
                if(orgLdapPath.Length == 0) throw new Exception("You must pass an orgLdapPath!");

                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Moves a customer from oldPlanName to planName. Only orgLdapPath is validated; both plan
        /// names are sent even when empty.
        /// </summary>
        [WebMethod(
        Description="Changes a customers plan."
        )]
        public string ChangeCustomerPlan(string orgLdapPath, string planName,
        string oldPlanName, string preferredDomainController,
        bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "ChangeCustomerPlan");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                // As in QueryServicesByCustomer, an empty path throws before the request is filled
                // or submitted.
                if(orgLdapPath.Length == 0) throw new Exception("You must pass an orgLdapPath!");

                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "planName", planName);
                // The old and new plan names go in separate elements, and neither is compared with
                // the other here.
                utilities.AddNode(node, "oldPlanName", oldPlanName);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


    /* WebSite */

        [WebMethod(
        Description="Provisions a hosted web site for a specific customer in both shared and dedicated environments."
        )]
        public string CreateCustomerWebSite(string orgLdapPath, string webServerName,
        string webRootShare, string webRootPath, string serverBindingsXmlString, string webSiteName,
        string preferredDomainController, string serverAutoStart, string frontpageExtendWeb,
        string anonymousUserPass, string allowChangeToLogFiles, string webDirName, string logDirName,
        string uncUserPass, string propertiesXmlString, string serverComment, string algorithm,
        string alternate, string ftpSiteName, string megabytes, bool sendCredentials) {
            // Provisions a web site. org, webRootShare, webRootPath, megabytes, the server
            // bindings fragment, webSiteName, preferredDomainController and five setting strings
            // are always sent. algorithm is sent either plain or with an alternate attribute.
            // webServerName, webDirName, logDirName, uncUserPass and serverComment are optional,
            // and the properties fragment is optional.
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "CreateCustomerWebSite");
            // Two parser documents are prepared in advance, one for the bindings and one for the
            // properties, each with external resolution turned off.
            XmlDocument serverBindingsXmlDoc = new XmlDocument();
            serverBindingsXmlDoc.XmlResolver = null;
            XmlDocument propertiesXmlDoc = new XmlDocument();
            propertiesXmlDoc.XmlResolver = null;
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "webRootShare", webRootShare);
                utilities.AddNode(node, "webRootPath", webRootPath);
                utilities.AddNode(node, "megabytes", megabytes);

                // Get server bindings node, so we can append it to the request.
                serverBindingsXmlDoc.Load(new System.IO.StringReader(serverBindingsXmlString));
                // Server bindings are required. The preceding Load has no Length check, so an
                // empty or malformed serverBindingsXmlString throws XmlException, and a root not
                // named serverBindings makes this return null so that the import throws.
                XmlNode serverBindings = serverBindingsXmlDoc.SelectSingleNode("serverBindings");
                XmlNode serverBindingsImportNode = requestDoc.ImportNode(serverBindings, true);
                node.AppendChild(serverBindingsImportNode);

                utilities.AddNode(node, "webSiteName", webSiteName);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);
                // serverAutoStart, frontpageExtendWeb, anonymousUserPass, allowChangeToLogFiles
                // and ftpSiteName are strings that are sent even when empty; their values are not
                // checked here.
                utilities.AddNode(node, "serverAutoStart", serverAutoStart);
                utilities.AddNode(node, "frontpageExtendWeb", frontpageExtendWeb);
                utilities.AddNode(node, "anonymousUserPass", anonymousUserPass);
                utilities.AddNode(node, "allowChangeToLogFiles", allowChangeToLogFiles);
                utilities.AddNode(node, "ftpSiteName", ftpSiteName);

                // Create algorith node with alternate set.
                if(alternate.Length > 0) {
                    // With alternate "A" and algorithm "B" this builds <algorithm
                    // alternate="A">B</algorithm>. With alternate empty, the else branch sends a
                    // plain algorithm element containing "B" instead.
                    XmlElement algorithmNode = requestDoc.CreateElement("algorithm");
                    algorithmNode.SetAttribute("alternate", alternate);
                    // Setting InnerText stores the value as text, so characters such as < in
                    // algorithm are escaped rather than parsed as markup.
                    algorithmNode.InnerText = algorithm;
                    node.AppendChild(algorithmNode);
                }
                else {
                    // When alternate is empty, algorithm is still sent, even if it is empty too.
                    utilities.AddNode(node, "algorithm", algorithm);
                }

                // Each of these five optional fields is added only when non-empty, and each string
                // must be non-null.
                if(webServerName.Length > 0) utilities.AddNode(node, "webServerName", webServerName);
                if(webDirName.Length > 0) utilities.AddNode(node, "webDirName", webDirName);
                if(logDirName.Length > 0) utilities.AddNode(node, "logDirName", logDirName);
                if(uncUserPass.Length > 0) utilities.AddNode(node, "uncUserPass", uncUserPass);
                if(serverComment.Length > 0) utilities.AddNode(node, "serverComment", serverComment);

                // Get properties node, so we can append it to the request.
                if(propertiesXmlString.Length > 0) {
                    // The properties fragment is optional here, unlike the bindings. Its root must
                    // be named properties, and it is appended after all scalar fields.
                    propertiesXmlDoc.Load(new System.IO.StringReader(propertiesXmlString));
                    XmlNode properties = propertiesXmlDoc.SelectSingleNode("properties");
                    XmlNode importNode = requestDoc.ImportNode(properties, true);
                    node.AppendChild(importNode);
                }

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                // The result string is returned unchanged.
                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }

        /// <summary>
        /// Starts, stops or pauses a site identified by webSiteName, location or both. serverState
        /// is always sent and is not checked here.
        /// </summary>
        [WebMethod(
        Description="Start, stop, or pause a specified Web Service."
        )]
        public string ControlCustomerWebSite(string orgLdapPath, string webSiteName, string location,
        string serverState, string preferredDomainController, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "ControlCustomerWebSite");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                // At least one identifier is required. org and preferredDomainController have
                // already been added at this point, but the exception is thrown before
                // SubmitRequest, so nothing is sent. If both identifiers are given, both elements
                // are sent.
                if(webSiteName.Length == 0 && location.Length == 0)
                    throw new Exception("You must pass either webSiteName or location!");

                if(webSiteName.Length > 0)
                    utilities.AddNode(node, "webSiteName", webSiteName);

                if(location.Length > 0)
                    utilities.AddNode(node, "location", location);

                // serverState is added after the identifiers, whatever its value.
                utilities.AddNode(node, "serverState", serverState);

                 if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);
            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Deletes a site and its directories, using the same either-or identification as
        /// ControlCustomerWebSite. archiveShare is optional.
        /// </summary>
        [WebMethod(
        Description="Deletes a hosted web site and associated directory structure for the specified customer."
        )]
        public string DeleteCustomerWebSite(string orgLdapPath, string webSiteName, string location,
        string preferredDomainController, string archiveShare, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "DeleteCustomerWebSite");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {

                utilities.AddNode(node, "org", orgLdapPath);

                // With both webSiteName and location empty, this throws before submission; a null
                // in either one throws NullReferenceException instead.
                if(webSiteName.Length == 0 && location.Length == 0)
                    throw new Exception("Must pass webSiteName or webSitePath!");

                if(webSiteName.Length > 0) utilities.AddNode(node, "webSiteName", webSiteName);
                if(location.Length > 0) utilities.AddNode(node, "location", location);

                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                // archiveShare is added only when non-empty, after the identifiers and
                // preferredDomainController.
                if(archiveShare.Length > 0) utilities.AddNode(node, "archiveShare", archiveShare);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Modifies a site. Apart from org, a site identifier and preferredDomainController, every
        /// setting is optional, including the two fragments and keys, and each is added only when
        /// non-empty. A call that gives only the identifiers therefore sends no settings.
        /// </summary>
        [WebMethod(
        Description="Modifies an existing hosted web site."
        )]
        public string ModifyCustomerWebSite(string orgLdapPath, string webSiteName,
        string location, string preferredDomainController, string frontpageExtendWeb,
        string anonymousUserPass, string uncUserPass, string serverBindingsXmlString,
        string propertiesXmlString, string keys, string megabytes, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "ModifyCustomerWebSite");
            XmlDocument serverBindingsXmlDoc = new XmlDocument();
            serverBindingsXmlDoc.XmlResolver = null;
            XmlDocument propertiesXmlDoc = new XmlDocument();
            propertiesXmlDoc.XmlResolver = null;
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);

                // The same either-or rule as the other site methods applies, and the check runs
                // after org has already been added.
                if(webSiteName.Length == 0 && location.Length == 0)
                    throw new Exception("Must pass webSiteName or location!");

                if(webSiteName.Length > 0) utilities.AddNode(node, "webSiteName", webSiteName);
                if(location.Length > 0) utilities.AddNode(node, "location", location);

                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                // Unlike CreateCustomerWebSite, megabytes and the other settings here are omitted
                // when empty.
                if(megabytes.Length > 0) utilities.AddNode(node, "megabytes", megabytes);
                if(frontpageExtendWeb.Length > 0) utilities.AddNode(node, "frontpageExtendWeb", frontpageExtendWeb);
                if(anonymousUserPass.Length > 0) utilities.AddNode(node, "anonymousUserPass", anonymousUserPass);
                if(uncUserPass.Length > 0) utilities.AddNode(node, "uncUserPass", uncUserPass);

                // Get server bindings node, so we can append it to the request.
                if(serverBindingsXmlString.Length > 0) {
                    // Bindings are optional in this method. When present, the root must be
                    // serverBindings or the import throws.
                    serverBindingsXmlDoc.Load(new System.IO.StringReader(serverBindingsXmlString));
                    XmlNode serverBindings = serverBindingsXmlDoc.SelectSingleNode("serverBindings");
                    XmlNode serverBindingsImportNode = requestDoc.ImportNode(serverBindings, true);
                    node.AppendChild(serverBindingsImportNode);
                }

                // Get properties node, so we can append it to the request.
                if(propertiesXmlString.Length > 0) {
                    // The properties fragment is appended after the bindings copy when both are
                    // given, and its root must be named properties.
                    propertiesXmlDoc.Load(new System.IO.StringReader(propertiesXmlString));
                    XmlNode properties = propertiesXmlDoc.SelectSingleNode("properties");
                    XmlNode importNode = requestDoc.ImportNode(properties, true);
                    node.AppendChild(importNode);
                }

                // keys is checked after both fragments and, like the other optional strings, is
                // omitted when empty.
                if(keys.Length > 0) utilities.AddNode(node, "keys", keys);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }

    /* Sharepoints Sites */

        [WebMethod(
        Description="Add one or more users to a site role."
        )]
        public string AddUsersToSharepointSiteRole(string orgLdapPath,
            string siteName, string target, string roleName, string usersXmlString,
            string preferredDomainController, bool sendCredentials) {
            // Adds users to a SharePoint site role. The site is identified by siteName, target or
            // both. roleName and preferredDomainController are always sent, and a users fragment
            // is required.
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
                "AddUsersToSharepointSiteRole");
            XmlDocument usersXmlDoc = new XmlDocument();
            usersXmlDoc.XmlResolver = null;
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);

                // The either-or check runs after org has been added but before submission, so a
                // failed check sends nothing.
                if(siteName.Length == 0 && target.Length == 0)
                    throw new Exception("Must pass siteName or target!");

                // target is added before siteName, whichever of the two the caller supplied.
                if(target.Length > 0) utilities.AddNode(node, "target", target);
                if(siteName.Length > 0) utilities.AddNode(node, "siteName", siteName);

                utilities.AddNode(node, "roleName", roleName);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);


                // The users fragment is required. No Length check guards this Load, so an empty or
                // malformed usersXmlString throws XmlException, and a root not named users makes
                // the import throw.
                usersXmlDoc.Load(new System.IO.StringReader(usersXmlString));
                XmlNode usersXmlNode = usersXmlDoc.SelectSingleNode("users");
                XmlNode usersXmlNodeImport = requestDoc.ImportNode(usersXmlNode, true);
                // The copied users subtree is appended after roleName and
                // preferredDomainController.
                node.AppendChild(usersXmlNodeImport);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }

        /// <summary>
        /// Creates a SharePoint site collection. Every scalar field is sent without checks. The
        /// three owner parameters are nested inside an owner element instead of being placed
        /// directly under request/data.
        /// </summary>
        [WebMethod(
        Description="Creates a WSS Site Collection for a specified customer."
        )]
         public string CreateCustomerSharepointSite(string orgLdapPath, string target, string siteName,
            string site, string title, string description, string lcid, string userPrincipalName,
            string ownerEmail, string ownerName, string preferredDomainController, string webTemplate,
            bool sendCredentials) {

            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "CreateCustomerSharepointSite");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "target", target);
                utilities.AddNode(node, "siteName", siteName);
                utilities.AddNode(node, "site", site);
                utilities.AddNode(node, "title", title);
                utilities.AddNode(node, "description", description);
                // The lcid parameter is sent under the upper-case element name LCID.
                utilities.AddNode(node, "LCID", lcid);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);
                utilities.AddNode(node, "webTemplate", webTemplate);

                // This AddNode overload takes no value. The following lookup of request/data/owner
                // has to run after this call, because the owner element exists only once it has
                // been added.
                utilities.AddNode(node, "owner");
                XmlNode ownerXmlNode = requestDoc.SelectSingleNode("request/data/owner");

                // The user principal name, email and name become children of owner, not of
                // request/data.
                utilities.AddNode(ownerXmlNode, "userPrincipalName", userPrincipalName);
                utilities.AddNode(ownerXmlNode, "email", ownerEmail);
                utilities.AddNode(ownerXmlNode, "name", ownerName);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Deletes a site collection identified by siteName, site or both, together with org and
        /// preferredDomainController.
        /// </summary>
        [WebMethod(
        Description="Deletes a Sharepoint site collection for a specified customer."
        )]
        public string DeleteCustomerSharepointSite(string orgLdapPath, string siteName,
            string site, string preferredDomainController, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "DeleteCustomerSharepointSite");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);

                // With both identifiers empty this throws before submission; each identifier that
                // is non-empty is sent.
                if(siteName.Length == 0 && site.Length == 0)
                    throw new Exception("Must pass siteName or site!");

                if(siteName.Length > 0) utilities.AddNode(node, "siteName", siteName);
                if(site.Length > 0) utilities.AddNode(node, "site", site);

                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Removes users from a site role. It uses the same validation, the same element order and
        /// the same required users fragment as AddUsersToSharepointSiteRole, and only the operation
        /// name differs.
        /// </summary>
        [WebMethod(
        Description="Remove one or more users from a site group."
        )]
        public string RemoveUsersFromSharepointSiteRole(string orgLdapPath,
            string siteName, string target, string roleName, string usersXmlString,
            string preferredDomainController, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
                "RemoveUsersFromSharepointSiteRole");
            XmlDocument usersXmlDoc = new XmlDocument();
            usersXmlDoc.XmlResolver = null;
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);

                // The site must be identified by siteName, target or both, and the check throws
                // before anything is submitted.
                if(siteName.Length == 0 && target.Length == 0)
                    throw new Exception("Must pass siteName or target!");

                if(target.Length > 0) utilities.AddNode(node, "target", target);
                if(siteName.Length > 0) utilities.AddNode(node, "siteName", siteName);

                utilities.AddNode(node, "roleName", roleName);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);


                // As in the add method, an empty or malformed usersXmlString makes Load throw
                // XmlException, because nothing guards it.
                usersXmlDoc.Load(new System.IO.StringReader(usersXmlString));
                XmlNode usersXmlNode = usersXmlDoc.SelectSingleNode("users");
                XmlNode usersXmlNodeImport = requestDoc.ImportNode(usersXmlNode, true);
                node.AppendChild(usersXmlNodeImport);

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


    /*  SQLDataBase */

        [WebMethod(
        Description="Creates a Database for a specified customer."
        )]
        public string CreateCustomerDatabase(string orgLdapPath, string serverName,
                string databaseName, string preferredDomainController, string sqlUserName,
                string sqlUserPass, string dataRootShare, string serviceAcct,
                string dataRootPath, string dataFileXmlString, string logFileXmlString,
                string algorithm, string alternate, string megabytes, bool sendCredentials) {
            // Creates a customer database. org, databaseName, preferredDomainController,
            // dataRootShare with serviceAcct, dataRootPath and megabytes are always sent.
            // serverName is optional, algorithm follows the same alternate rule as the web site
            // method, the SQL credential pair is conditional, and the dataFile and logFile
            // fragments are optional.
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "CreateCustomerDatabase");
            XmlNode node = requestDoc.SelectSingleNode("request/data");
            // Holds extra named values for the dataRootShare element; it is passed to an AddNode
            // overload together with the share value.
            Hashtable htPairs = new Hashtable();
            XmlDocument dataFileXmlDoc = new XmlDocument();
            dataFileXmlDoc.XmlResolver = null;
            XmlDocument logFileXmlDoc = new XmlDocument();
            logFileXmlDoc.XmlResolver = null;


            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "databaseName", databaseName);

                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                // Only one pair is added, so Hashtable.Add cannot meet a duplicate key, and a null
                // serviceAcct is still accepted as a value.
                htPairs.Add("serviceAcct", serviceAcct);
                utilities.AddNode(node, "dataRootShare", htPairs, dataRootShare);
                utilities.AddNode(node, "dataRootPath", dataRootPath);
                utilities.AddNode(node, "megabytes", megabytes);

                if(serverName.Length > 0) utilities.AddNode(node, "serverName", serverName);

                // Create algorith node with alternate set.
                if(alternate.Length > 0) {
                    // With alternate "A" and algorithm "B" this produces <algorithm
                    // alternate="A">B</algorithm>; otherwise a plain algorithm element is sent.
                    XmlElement algorithmNode = requestDoc.CreateElement("algorithm");
                    algorithmNode.SetAttribute("alternate", alternate);
                    algorithmNode.InnerText = algorithm;
                    node.AppendChild(algorithmNode);
                }
                else {
                    utilities.AddNode(node, "algorithm", algorithm);
                }

                // A SQL user name requires its password. A name with an empty password throws
                // before submission, a password with an empty name is not sent, and when both are
                // empty neither element appears.
                if(sqlUserName.Length > 0) {
                    if(sqlUserPass.Length == 0)
                        throw new Exception("User password is required if user name is being passed!");

                    utilities.AddNode(node, "sqlUserName", sqlUserName);
                    utilities.AddNode(node, "sqlUserPass", sqlUserPass);
                }

                // Get data and log nodes, so we can append them to the request.
                if(dataFileXmlString.Length > 0) {
                    // The data and log fragments are each optional. Their roots must be dataFile
                    // and logFile, and when both are present dataFile is appended first.
                    dataFileXmlDoc.Load(new System.IO.StringReader(dataFileXmlString));
                    XmlNode fileNode = dataFileXmlDoc.SelectSingleNode("dataFile");
                    XmlNode dataFileNode = requestDoc.ImportNode(fileNode, true);
                    node.AppendChild(dataFileNode);
                }

                if(logFileXmlString.Length > 0) {
                    // This has its own parser document, so a failure here cannot come from the
                    // data file parse, which has already succeeded.
                    logFileXmlDoc.Load(new System.IO.StringReader(logFileXmlString));
                    XmlNode logFile = logFileXmlDoc.SelectSingleNode("logFile");
                    XmlNode logFileNode = requestDoc.ImportNode(logFile, true);
                    node.AppendChild(logFileNode);
                }

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Deletes a database. It sends org, databaseName and preferredDomainController, plus the
        /// optional SQL credential pair under the same rule as CreateCustomerDatabase.
        /// </summary>
        [WebMethod(
        Description="Deletes a Database for a specified customer."
        )]
        public string DeleteCustomerDatabase(string orgLdapPath, string databaseName,
                string preferredDomainController, string sqlUserName,
                string sqlUserPass, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "DeleteCustomerDatabase");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "databaseName", databaseName);

                utilities.AddNode(node, "preferredDomainController", preferredDomainController);

                // The password is required only when a user name is given; the check throws before
                // submission.
                if(sqlUserName.Length > 0) {
                    if(sqlUserPass.Length == 0)
                        throw new Exception("User password is required if user name is being passed!");

                    utilities.AddNode(node, "sqlUserName", sqlUserName);
                    utilities.AddNode(node, "sqlUserPass", sqlUserPass);
                }

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Changes one database file, named by logicalName, and sends megabytes unconditionally.
        /// The SQL credential pair follows the same rule as the other database methods.
        /// </summary>
        [WebMethod(
        Description="Modify settings for a specified database."
        )]
        public string ModifyCustomerDatabaseFile(string orgLdapPath,
            string databaseName, string preferredDomainController, string logicalName,
            string sqlUserName, string sqlUserPass, string megabytes,
            bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
                "ModifyCustomerDatabaseFile");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "databaseName", databaseName);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);
                utilities.AddNode(node, "logicalName", logicalName);
                // megabytes is sent even when empty, since it is not checked here.
                utilities.AddNode(node, "megabytes", megabytes);

                if(sqlUserName.Length > 0) {
                    // A user name with an empty password throws here, after the five required
                    // elements have already been added but before anything is submitted.
                    if(sqlUserPass.Length == 0)
                        throw new Exception("User password is required if user name is being passed!");

                    utilities.AddNode(node, "sqlUserName", sqlUserName);
                    utilities.AddNode(node, "sqlUserPass", sqlUserPass);
                }

                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);
            }
            finally {
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        /// <summary>
        /// Creates a DNS zone. org, preferredDomainController, serverIdentifier, zoneName and
        /// zoneType are always sent. userName, password, adminEmail and commitFlag are optional,
        /// the debug settings are combined into one element, and a properties fragment is required.
        /// </summary>
        [WebMethod(
        Description="Creates a requested zone on a specified server."
        )]
        public string CreateDNSZone(string orgLdapPath, string preferredDomainController,
            string serverIdentifier, string userName, string password, string zoneName,
            string zoneType, string adminEmail, string commitFlag, string debugLogLevel,
            string debugCheck, string propertiesXmlString, bool sendCredentials) {
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "CreateDNSZone");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);
                utilities.AddNode(node, "serverIdentifier", serverIdentifier);
                utilities.AddNode(node, "zoneName", zoneName);
                utilities.AddNode(node, "zoneType", zoneType);

                // userName and password are independent here, unlike in the database methods, so
                // either can be sent without the other.
                if(userName.Length > 0) utilities.AddNode(node, "userName", userName);
                if(password.Length > 0) utilities.AddNode(node, "password", password);
                if(adminEmail.Length > 0) utilities.AddNode(node, "adminEmail", adminEmail);
                if(commitFlag.Length > 0) utilities.AddNode(node, "commitFlag", commitFlag);

                // Create debugLogLevel & Check nodes.
                if(debugCheck.Length > 0 || debugLogLevel.Length > 0) {
                    //Create XmlNode out of debugLevel.
                    XmlElement debugLevel = requestDoc.CreateElement("debugLevel");
                    // A single debugLevel element carries both settings as attributes and is
                    // created only when at least one of them is non-empty. For example,
                    // debugLogLevel "2" with debugCheck "" produces <debugLevel logging="2"/>, and
                    // both empty produces no element.
                    if(debugLogLevel.Length > 0) debugLevel.SetAttribute("logging", debugLogLevel);
                    if(debugCheck.Length > 0) debugLevel.SetAttribute("check-only", debugCheck);
                    node.AppendChild(debugLevel);
                }

                // Create properties node.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // Properties are required here. With no Length check, an empty or malformed
                // propertiesXmlString makes Load throw XmlException before submission.
                xmlDoc.Load(new System.IO.StringReader(propertiesXmlString));
                XmlNode propertiesNode = xmlDoc.SelectSingleNode("properties");
                XmlNode propertiesNodeImport = requestDoc.ImportNode(propertiesNode, true);
                // The properties copy is appended after debugLevel, so it always comes last among
                // the data elements.
                node.AppendChild(propertiesNodeImport);


                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        [WebMethod(
        Description="Delete a requested zone on a specified server."
        )]
        public string DeleteDNSZone(string orgLdapPath, string preferredDomainController,
            string serverIdentifier, string userName, string password, string zoneName,
            string debugLogLevel, string debugCheck, bool sendCredentials) {
            Utilities utilities = new Utilities();
        // Builds the same request as CreateDNSZone, but without zoneType, adminEmail, commitFlag
        // and the properties fragment, so no caller XML is parsed.
        XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
          "DeleteDNSZone");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);
                utilities.AddNode(node, "serverIdentifier", serverIdentifier);
                utilities.AddNode(node, "zoneName", zoneName);

                if(userName.Length > 0) utilities.AddNode(node, "userName", userName);
                if(password.Length > 0) utilities.AddNode(node, "password", password);

                // Create debugLogLevel & Check nodes.
                if(debugCheck.Length > 0 || debugLogLevel.Length > 0) {
                    //Create XmlNode out of debugLevel.
                    XmlElement debugLevel = requestDoc.CreateElement("debugLevel");
                    // The debugLevel rules match CreateDNSZone: one element, with each attribute
                    // present only when its string is non-empty.
                    if(debugLogLevel.Length > 0) debugLevel.SetAttribute("logging", debugLogLevel);
                    if(debugCheck.Length > 0) debugLevel.SetAttribute("check-only", debugCheck);
                    node.AppendChild(debugLevel);
                }


                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);

            }
            finally{
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }


        [WebMethod(
        Description="Allows you to create an RR on a specified server regardless of whether it is primary for the zone."
        )]
        public string CreateResourceRecord(string orgLdapPath, string preferredDomainController,
            string serverIdentifier, string userName, string password, string zoneName,
            string rrType, string commitFlag, string debugLogLevel,
            string debugCheck, string propertiesXmlString, bool sendCredentials) {
            // Creates a resource record. rrType is required alongside the zone identifiers.
            // commitFlag, userName and password are optional, the debug settings follow the zone
            // methods, and a properties fragment is required.
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
              "CreateResourceRecord");
            XmlNode node = requestDoc.SelectSingleNode("request/data");

            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);
                utilities.AddNode(node, "serverIdentifier", serverIdentifier);
                utilities.AddNode(node, "zoneName", zoneName);
                // rrType is sent without a check; there is no rrName here, unlike the delete
                // method.
                utilities.AddNode(node, "rrType", rrType);

                if(commitFlag.Length > 0) utilities.AddNode(node, "commitFlag", commitFlag);
                if(userName.Length > 0) utilities.AddNode(node, "userName", userName);
                if(password.Length > 0) utilities.AddNode(node, "password", password);

                // Create debugLogLevel & Check nodes.
                if(debugCheck.Length > 0 || debugLogLevel.Length > 0) {
                    //Create XmlNode out of debugLevel.
                    XmlElement debugLevel = requestDoc.CreateElement("debugLevel");
                    if(debugLogLevel.Length > 0) debugLevel.SetAttribute("logging", debugLogLevel);
                    if(debugCheck.Length > 0) debugLevel.SetAttribute("check-only", debugCheck);
                    node.AppendChild(debugLevel);
                }

                // Create properties node.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;

                // Unconditional parse: an empty or malformed propertiesXmlString throws
                // XmlException, and a root not named properties makes the import throw.
                xmlDoc.Load(new System.IO.StringReader(propertiesXmlString));
                XmlNode propertiesNode = xmlDoc.SelectSingleNode("properties");
                XmlNode propertiesNodeImport = requestDoc.ImportNode(propertiesNode, true);
                node.AppendChild(propertiesNodeImport);


                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);
            }
            finally {
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }

        [WebMethod(
        Description="Removes a specified and existing RR from a zone."
        )]
        public string DeleteResourceRecord(string orgLdapPath, string preferredDomainController,
            string serverIdentifier, string userName, string password, string zoneName,
            string rrType, string rrName, string commitFlag, string debugLogLevel,
            string debugCheck, string propertiesXmlString, bool sendCredentials) {
            // Deletes a resource record. It builds the same request as CreateResourceRecord plus a
            // required rrName element, and the properties fragment is still parsed
            // unconditionally.
            Utilities utilities = new Utilities();
            XmlDocument requestDoc = utilities.BuildBaseRequest("Windows-based Hosting",
                "DeleteResourceRecord");
            XmlNode node = requestDoc.SelectSingleNode("request/data");
            try {
                utilities.AddNode(node, "org", orgLdapPath);
                utilities.AddNode(node, "preferredDomainController", preferredDomainController);
                utilities.AddNode(node, "serverIdentifier", serverIdentifier);
                utilities.AddNode(node, "zoneName", zoneName);
                utilities.AddNode(node, "rrType", rrType);
                // rrName is sent without a Length check, like the other identifying fields above
                // it.
                utilities.AddNode(node, "rrName", rrName);

                if(commitFlag.Length > 0) utilities.AddNode(node, "commitFlag", commitFlag);
                if(userName.Length > 0) utilities.AddNode(node, "userName", userName);
                if(password.Length > 0) utilities.AddNode(node, "password", password);

                // Create debugLogLevel & Check nodes.
                if(debugCheck.Length > 0 || debugLogLevel.Length > 0) {
                    //Create XmlNode out of debugLevel.
                    XmlElement debugLevel = requestDoc.CreateElement("debugLevel");
                    if(debugLogLevel.Length > 0) debugLevel.SetAttribute("logging", debugLogLevel);
                    if(debugCheck.Length > 0) debugLevel.SetAttribute("check-only", debugCheck);
                    node.AppendChild(debugLevel);
                }

                // Create properties node.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // As in the other record and zone methods, this Load fails with XmlException on an
                // empty string.
                xmlDoc.Load(new System.IO.StringReader(propertiesXmlString));
                XmlNode propertiesNode = xmlDoc.SelectSingleNode("properties");
                XmlNode propertiesNodeImport = requestDoc.ImportNode(propertiesNode, true);
                node.AppendChild(propertiesNodeImport);


                if(sendCredentials) {
                    utilities.AddBasicAuth(requestDoc);
                }

                return utilities.SubmitRequest(requestDoc);
            }
            finally {
                utilities = null;
                requestDoc = null;
                node = null;
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer hook with an empty body, called once from the constructor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Standard dispose pattern: managed resources are released only when disposing is true,
        /// and the base class is always given its turn.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Both conditions are needed: disposing is false on finalizer-driven cleanup, and
            // components may be null.
            if(disposing && components != null) {
		          components.Dispose();
	        }
	        // The base class dispose runs in every case, whether or not components was released.
	        base.Dispose(disposing);
        }

        #endregion

    }
}
