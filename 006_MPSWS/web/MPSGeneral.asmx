<%@ WebService Language="C#" Class="MPSWS.MPSGeneral" %>
