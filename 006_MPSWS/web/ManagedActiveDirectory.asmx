<%@ WebService Language="C#" Class="MPSWS.ManagedActiveDirectory" %>
