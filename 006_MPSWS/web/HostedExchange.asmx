<%@ WebService Language="C#" Class="MPSWS.HostedExchange" %>
