/*
 * Reads one nested object and checks each kind of value that c_hs hands back, then checks that
 * broken text throws.
 */
using System;
using System.BOI.Common;
using System.Collections;
using System.Collections.Generic;
using Xunit;

namespace ZalvaRel.Tests
{
    public class JSONTests
    {
        [Fact]
        public void ServerTextBecomesHashtablesListsAndText()
        {
            var json = new JSON("{\"a\": {\"b\": [5, 1.5, \"q\\\"\\u0041\", true, false, null]}, \"d\": \"2026-01-02T03:04:05\"}");
            var list = (List<Object>)((Hashtable)json.c_hs["a"])["b"];
            Assert.Equal(new object[] { "5", "1.5", "q\"A", true, false, null }, list);
            Assert.Equal("2026-01-02T03:04:05", json.c_hs["d"]);
            // ThrowsAny also accepts the parser's own exception types, which derive from
            // Exception.
            Assert.ThrowsAny<Exception>(() => new JSON("{\"a\": }"));
        }
    }
}
