<%@ WebService Language="C#" Class="MPSWS.IISSite" %>
