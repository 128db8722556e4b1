/*
 * Loads device models from BatchMultyDeviceModels.json into a dictionary keyed by model name, held
 * by one shared instance. Every public query runs Init first if it has not run yet, so the file is
 * read once and later calls reuse the dictionary. If reading or parsing fails, the built-in model
 * from DeviceModel.Init350 is added in the catch. GetModel finds a model by name without regard to
 * case, ListModels returns the names, and ListModelInfos turns each model's protocol versions into
 * labels.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    internal class DeviceModelFactory
    {
        const string jsonFileName = "BatchMultyDeviceModels.json";
        const string jsonFileBKB = "BatchMultyDeviceModels_bkb.json";
        /// <summary>
        /// Filled on the first GetInstance call; every later call returns this same object.
        /// </summary>
        private static DeviceModelFactory _modelFactory;
        private bool _hasInit = false;
        private Dictionary<string, DeviceModel> models;
        private DeviceModelFactory() { }
        public static DeviceModelFactory GetInstance()
        {
            // Created on first use; later calls return the object already stored.
            if (_modelFactory == null) _modelFactory = new DeviceModelFactory();
            return _modelFactory;
        }
        private void Init()
        {
            // A new dictionary is created before loading, so Deserialize's Add and indexer calls
            // have a target.
            models = new Dictionary<string, DeviceModel>();
            Deserialize(jsonFileName);
            _hasInit = true;
        }

        public DeviceModel GetModel(string modelName)
        {
            if (!_hasInit) Init();
            // Scans the values instead of indexing by key so the name can match in any case;
            // returns null when nothing matches, and a null modelName throws from
            // ToLowerInvariant.
            return models.FirstOrDefault(o => o.Value.Name.ToLowerInvariant().Equals(modelName.ToLowerInvariant())).Value;
        }

        public List<string> ListModels()
        {
            if (!_hasInit) Init();
            return models.Keys.ToList();
        }

        public Dictionary<string, List<string>> ListModelInfos()
        {
            if (!_hasInit) Init();
            Dictionary<string, List<string>> infos = new Dictionary<string, List<string>>();
            
            foreach(var kvp  in models)
            {
                var info = new List<string>();
                // A model with no ProtocolVer still gets an entry, holding an empty list.
                if(kvp.Value.ProtocolVer != null)
                {
                    foreach(var version in kvp.Value.ProtocolVer)
                    {
                        // For DevType "A", DevProtocol "B" and version "2" the label is "A_B_2".
                        info.Add(string.Format("{0}_{1}_{2}", kvp.Value.DevType, kvp.Value.DevProtocol, version));
                    }
                }
                infos.Add(kvp.Key, info);
            }
            return infos;
        }

        /// <summary>
        /// Writes all models as one JSON array, leaves out null properties, creates the file if it
        /// is missing, and swallows any exception.
        /// </summary>
        private void Serialize(string path)
        {
            try
            {
                var setting = models.Values.ToList();
                if (!File.Exists(path))
                {
                    File.Create(path).Close();
                }
                using (StreamWriter sw = new StreamWriter(path))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Converters.Add(new JavaScriptDateTimeConverter());
                    serializer.NullValueHandling = NullValueHandling.Ignore;

                    JsonWriter writer = new JsonTextWriter(sw);
                    serializer.Serialize(writer, setting);
                    writer.Close();
                    sw.Close();
                }
            }
            catch
            {
                return;
            }
        }
        private void Deserialize(string path)
        {
            try
            {
                using (StreamReader sr = File.OpenText(path))
                {
                    JsonTextReader reader = new JsonTextReader(sr);
                    // The root must be a JSON array; any other shape fails the cast and goes to
                    // the catch. The array is serialized again without null values before it is
                    // deserialized into DeviceModel objects.
                    var obj = (JArray)JToken.ReadFrom(reader);
                    var setting = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
                    string str = JsonConvert.SerializeObject(obj, Formatting.None, setting);
                    var ret = JsonConvert.DeserializeObject<List<DeviceModel>>(str);
                    sr.Close();
                    ret.ForEach(o =>
                    {
                        // Add throws on a repeated Name, which sends control to the catch; models
                        // already added stay in the dictionary.
                        models.Add(o.Name, o);
                    });
                }
            }
            catch
            {
                // The indexer overwrites an entry with the same name instead of throwing, so the
                // fallback also works after a partial load.
                var model = DeviceModel.Init350();
                models[model.Name] = model;
                return;
            }
        }
    }
}
