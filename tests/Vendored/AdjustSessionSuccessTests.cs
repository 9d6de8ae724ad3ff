/*
 * Checks that AdjustSessionSuccess builds the same fields from a JSON string and from a
 * string-keyed map, and that jsonResponse comes out as nested objects. In the JSON text the
 * response is embedded as an object, but in the map it is a string holding JSON. Both must give
 * the same result.
 */
using System.Collections.Generic;
using com.adjust.sdk;
using Xunit;

namespace Game.Tests.Vendored
{
    public class AdjustSessionSuccessTests
    {
        /// <summary>
        /// Kept without spaces because GetJsonResponse must return exactly this text, which is
        /// compared character for character below.
        /// </summary>
        private const string Response = "{\"adid\":\"a1b2\",\"tracker\":{\"token\":\"abc\"},\"codes\":[1,2],\"ok\":true}";

        [Fact]
        public void ParsesThePayloadFromJsonTextAndFromAKeyMap()
        {
            var fromJson = new AdjustSessionSuccess("{\"adid\":\"a1b2\",\"message\":\"Session tracked\"," +
                "\"timestamp\":\"2020-05-01T10:00:00.000Z+0000\",\"jsonResponse\":" + Response + "}");
            var fromMap = new AdjustSessionSuccess(new Dictionary<string, string>
            {
                { "adid", "a1b2" }, { "message", "Session tracked" },
                { "timestamp", "2020-05-01T10:00:00.000Z+0000" }, { "jsonResponse", Response },
            });

            // Both sources run the same assertions, so any difference between the two constructors
            // fails here.
            foreach (var success in new[] { fromJson, fromMap })
            {
                Assert.Equal("a1b2", success.Adid);
                Assert.Equal("Session tracked", success.Message);
                Assert.Equal("2020-05-01T10:00:00.000Z+0000", success.Timestamp);
                Assert.Equal("abc", ((Dictionary<string, object>) success.JsonResponse["tracker"])["token"]);
                // JSON numbers come back as doubles, so the list holds 1.0 and 2.0 rather than
                // ints. The nested tracker object comes back as a Dictionary<string, object>.
                Assert.Equal(new List<object> { 1.0, 2.0 }, success.JsonResponse["codes"]);
                Assert.Equal(true, success.JsonResponse["ok"]);
                Assert.Equal(Response, success.GetJsonResponse());
            }
        }

        [Fact]
        public void MissingOrNonObjectResponseLeavesItNull()
        {
            // Null input of either kind gives an instance with null fields instead of throwing.
            Assert.Null(new AdjustSessionSuccess((string) null).Adid);
            Assert.Null(new AdjustSessionSuccess((Dictionary<string, string>) null).Adid);
            var noResponse = new AdjustSessionSuccess(new Dictionary<string, string> { { "adid", "a1b2" } });
            Assert.Equal("a1b2", noResponse.Adid);
            Assert.Null(noResponse.JsonResponse);
            Assert.Null(noResponse.GetJsonResponse());
            // A jsonResponse that is an array, or a quoted string in the map, is not an object, so
            // JsonResponse stays null and construction still succeeds.
            Assert.Null(new AdjustSessionSuccess("{\"adid\":\"a1b2\",\"jsonResponse\":[1]}").JsonResponse);
            Assert.Null(new AdjustSessionSuccess(new Dictionary<string, string> { { "jsonResponse", "\"text\"" } }).JsonResponse);
        }
    }
}
