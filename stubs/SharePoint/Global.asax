<%@ Application Inherits="SharePointStandIn.Global" %>
