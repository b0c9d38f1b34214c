/*
 * Saves a one-item List<Param> to a temporary file and loads it back. Name, Attr, Value and Set
 * survive the round trip, objcontrol comes back null, and loading a deleted file gives null
 * instead of throwing.
 */
using System.BOI.Common;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace ZalvaRel.Tests
{
    public class CXmlSerialTests
    {
        [Fact]
        public void SaveXmlAndLoadXmlKeepParamsButNotTheirControl()
        {
            var file = Path.GetTempFileName();
            var saved = new List<Param> { new Param("attr", "value") { Name = "name", Set = "set", objcontrol = new object() } };
            CXmlSerial.SaveXml(file, saved);
            var loaded = (List<Param>)CXmlSerial.LoadXml(file, typeof(List<Param>));
            Assert.Equal(new[] { "name", "attr", "value", "set" }, new[] { loaded[0].Name, loaded[0].Attr, loaded[0].Value, loaded[0].Set });
            Assert.Null(loaded[0].objcontrol);
            File.Delete(file);
            Assert.Null(CXmlSerial.LoadXml(file, typeof(List<Param>)));
        }
    }
}
