/*
 * Saves any object to an XML file with XmlSerializer and reads it back as a given type; Param is a
 * record of name, attribute, value and set, with its control reference kept out of the file.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace System.BOI.Common
{
    /// <summary>
    /// 参数基类
    /// </summary>
    [Serializable]
    public class Param
    {
        public String Name;
        public String Attr;
        public String Value;
        public string Set;
        /// <summary>
        /// Excluded from the XML, so it is null after LoadXml.
        /// </summary>
        [XmlIgnore]
        public object objcontrol;

        public Param(String attr,String value)
        {
            Name = null;
            Attr = attr;
            Value = value;
            Set = null;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild Param when loading.
        /// </summary>
        public Param()
        {

        }
    }

    /// <summary>
    /// Xml序列化、反序列化类
    /// </summary>
    class CXmlSerial
    {
        /// <summary>
        /// 序列化，保存XML文件
        /// </summary>
        /// <param name="filePath">xml文件路径</param>
        /// <param name="obj">要序列化的对象</param>
        public static void SaveXml(string filePath, object obj)
        {
            // Overwrites any existing file; the serializer is built for the runtime type, so
            // LoadXml must be given that same type.
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                XmlSerializer xSer = new XmlSerializer(obj.GetType());
                xSer.Serialize(sw, obj);
            }
        }

        /// <summary>
        /// 反序列化，读取XML文件
        /// </summary>
        /// <param name="filePath">xml文件路径</param>
        /// <param name="type">反序列化为的类型</param>
        /// <returns></returns>
        public static object LoadXml(string filePath, Type type)
        {
            // A missing file returns null instead of throwing, but malformed XML still throws from
            // Deserialize.
            if (!File.Exists(filePath))
            {
                return null;
            }

            object obj;
            using (StreamReader sr = new StreamReader(filePath))
            {
                XmlSerializer xSer = new XmlSerializer(type);
                obj = xSer.Deserialize(sr);
            }
            return obj;
        }
    }
}
