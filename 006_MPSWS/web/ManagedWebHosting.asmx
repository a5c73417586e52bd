<%@ WebService Language="C#" Class="MPSWS.ManagedWebHosting" %>
