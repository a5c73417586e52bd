<%@ WebService Class="SharePointStandIn.Webs" %>
