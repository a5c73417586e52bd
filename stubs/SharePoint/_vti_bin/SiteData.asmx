<%@ WebService Class="SharePointStandIn.SiteData" %>
