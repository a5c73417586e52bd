<%@ WebService Language="C#" Class="MPSWS.Plans" %>
