<%@ WebService Language="C#" Class="MPSWS.CreateConsumer" %>
