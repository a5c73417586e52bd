<%@ WebService Class="SharePointStandIn.UserGroup" %>
