// The JSON providers are written against LitJson's document model.
global using JsonData = LitJson.JsonData;
global using JsonMapper = LitJson.JsonMapper;
