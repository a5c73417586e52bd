<%-- Stand-in of SharePoint's web services: the application class that serves every <web>/_vti_bin/<Service>.asmx. --%>
<%@ Application Inherits="SharePointStandIn.Global" %>
