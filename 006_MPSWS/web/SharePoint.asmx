<%@ WebService Language="C#" Class="MPSWS.ManagedSharePoint" %>
