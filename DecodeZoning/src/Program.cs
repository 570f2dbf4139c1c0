/*
 * Converts a binary-serialized zoning file into indented JSON. Main first builds the static
 * AutoMapper mapper, which CloneZoning needs. It then deserializes the file named by args[0] with
 * ZoningBinder resolving the types, maps the result to the DecodeZoning model, calls BeforeExport
 * and writes the JSON to args[1].
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using AutoMapper;
using DecodeZoning.Models;
using ZENVERO.Models;
using ZENVERO.Models.Models;
using Newtonsoft.Json;

namespace DecodeZoning
{
    class Program
    {
        /// <summary>
        /// Set only by BuildMapper; any call to CloneZoning before that finds it null.
        /// </summary>
        protected static IMapper Mapper;

        static void Main(string[] args)
        {
            BuildMapper();
            string pathToDwg = args[0];
            string pathToJson = args[1];
            ZENVERO.Models.Models.Zoning zoning = LoadFromDwg(pathToDwg) as ZENVERO.Models.Models.Zoning;
            DecodeZoning.Models.Zoning decZoning = CloneZoning(zoning);
            // Runs before serialization, so any changes it makes to the model appear in the
            // written JSON.
            decZoning.BeforeExport();
            System.IO.File.WriteAllText(pathToJson, Newtonsoft.Json.JsonConvert.SerializeObject(decZoning, Formatting.Indented));

        }

        protected static void BuildMapper()
        {
            var config = new MapperConfiguration(ConfigureMapper);
            Mapper = config.CreateMapper();
        }

        protected static void ConfigureMapper(IMapperConfigurationExpression mapperConfigurationExpression)
        {
            // Every mapping rule comes from AutoMapperProfile.
            mapperConfigurationExpression.AddProfile<AutoMapperProfile>();
        }

        public static DecodeZoning.Models.Zoning CloneZoning(ZENVERO.Models.Models.Zoning oldZoning)
        {
            return Mapper.Map<DecodeZoning.Models.Zoning>(oldZoning);
        }

        public static object LoadFromDwg(string filePath)
        {
            object deserializedObject = null;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // Read the content of the file into the memory stream
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is sized to the whole file, so the entire file is held in memory
                    // before deserialization.
                    byte[] buffer = new byte[fileStream.Length];
                    fileStream.Read(buffer, 0, (int)fileStream.Length);
                    memoryStream.Write(buffer, 0, (int)fileStream.Length);
                }

                // Reset the memory stream position to the beginning
                memoryStream.Position = 0;

                // The binder decides which types the serialized data is deserialized into.
                BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new ZoningBinder() };
                deserializedObject = binaryFormatter.Deserialize(memoryStream);
            }
            return deserializedObject;
        }

    }
}
