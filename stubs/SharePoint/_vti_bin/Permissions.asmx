<%@ WebService Class="SharePointStandIn.Permissions" %>
