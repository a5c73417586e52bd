<%@ Application Inherits="MPSWS.Global" %>
