/*
 * Shared Newtonsoft settings that write property names in camel case but leave dictionary keys as
 * they are, so a property DeviceId becomes deviceId while a key "DeviceId" keeps its spelling.
 */
using Newtonsoft.Json;
using System;

namespace Bridge
{
    internal sealed class JsonSerializerSettings
    {
        public static global::Newtonsoft.Json.JsonSerializerSettings Default { get; } = new global::Newtonsoft.Json.JsonSerializerSettings()
        {
            ContractResolver = new CamelCaseExceptDictionaryKeysResolver(),
        };
    }

    internal sealed class CamelCaseExceptDictionaryKeysResolver : Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver
    {
        protected override Newtonsoft.Json.Serialization.JsonDictionaryContract CreateDictionaryContract(Type objectType)
        {
            var contract = base.CreateDictionaryContract(objectType);
            // Returning the key unchanged undoes the camel casing that the base resolver applies
            // to keys.
            contract.DictionaryKeyResolver = (propertyName) => propertyName;

            return contract;
        }
    }
}
