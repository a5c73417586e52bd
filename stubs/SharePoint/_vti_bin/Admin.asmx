<%@ WebService Class="SharePointStandIn.Admin" %>
