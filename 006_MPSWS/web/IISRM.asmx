<%@ WebService Language="C#" Class="MPSWS.IISRM" %>
