<%@ WebService Class="SharePointStandIn.Sites" %>
