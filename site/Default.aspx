<%@ Page Language="C#" %>
<%@ Register Assembly="EvreVik.Barcode.Generator.Trial" Namespace="EvreVik.Barcode.Generator.Trial.WebForm" TagPrefix="cs" %>
<!DOCTYPE html>
<html>
<head>
    <title>Barcode</title>
</head>
<body>
    <cs:CSWebControl ID="Barcode" runat="server" BarcodeType="QRCode" BarcodeData="https://www.example.com/" QRCodeErrorCorrectionLevel="H" BarcodeWidth="250" BarcodeHeight="250" BarColor="Navy" />
</body>
</html>
