<%@ WebService Language="C#" Class="MPSWS.WindowsBasedHosting" %>
