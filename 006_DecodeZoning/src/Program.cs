using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using AutoMapper;
using DecodeZoning.Models;
using ZENVERO.Models.Models;
using Newtonsoft.Json;

namespace DecodeZoning
{
    class Program
    {
        protected static IMapper Mapper;

        static void Main(string[] args)
        {
            BuildMapper();
            string pathToDwg = args[0];
            string pathToJson = args[1];
            object ZoningObject = LoadFromDwg(pathToDwg);
            ZENVERO.Models.Models.Zoning zoning = ZoningObject as ZENVERO.Models.Models.Zoning;
            DecodeZoning.Models.Zoning decZoning = CloneZoning(zoning);
            decZoning.BeforeExport();
            string s = Newtonsoft.Json.JsonConvert.SerializeObject(decZoning, Formatting.Indented);
            System.IO.File.WriteAllText(pathToJson, s);

        }

        protected static void BuildMapper()
        {
            var config = new MapperConfiguration(ConfigureMapper);
            Mapper = config.CreateMapper();
        }

        protected static void ConfigureMapper(IMapperConfigurationExpression mapperConfigurationExpression)
        {
            mapperConfigurationExpression.AddProfile<AutoMapperProfile>();
        }

        public static DecodeZoning.Models.Zoning CloneZoning(ZENVERO.Models.Models.Zoning oldZoning)
        {
            DecodeZoning.Models.Zoning zoning = Mapper.Map<DecodeZoning.Models.Zoning>(oldZoning);
            return zoning;
        }

        public static object LoadFromDwg(string filePath)
        {
            object deserializedObject = null;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // Read the content of the file into the memory stream
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    byte[] buffer = new byte[fileStream.Length];
                    fileStream.Read(buffer, 0, (int)fileStream.Length);
                    memoryStream.Write(buffer, 0, (int)fileStream.Length);
                }

                // Reset the memory stream position to the beginning
                memoryStream.Position = 0;

                BinaryFormatter binaryFormatter = new BinaryFormatter();
                deserializedObject = binaryFormatter.Deserialize(memoryStream);
            }
            return deserializedObject;
        }

    }
}
