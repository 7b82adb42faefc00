global using CommunityToolkit.Maui.Views;
global using Microsoft.Maui.Layouts;
global using eCountryEnum = solsaFen.calsavikEnumCountry;
global using eDeviceDetail = designIT7.eDeviceType;
global using DITDeviceDisplayType = designIT7.eDeviceType;
global using DisplayType = designIT7.eDeviceType;
global using DeviceDisplayTypes = designIT7.eDeviceType;
global using eDeviceDisplayType = designIT7.eDeviceType;
global using EDeviceDisplayDetail = designIT7.eDeviceType;
