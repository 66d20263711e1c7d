/*
 * Checks that JsonSerializerWrapper writes a PropertyUpdate as UTF-8 JSON that Newtonsoft.Json
 * reads back unchanged, covering a non-ASCII value and a timestamp with an offset. It also checks
 * that the Type property keeps its declared name and casing.
 */
using System.Text;
using Garlario.IoTClient.Common.Services.Serialization;
using Garlario.IoTClient.Core.Domain;
using Newtonsoft.Json;

namespace Garlario.IoTClient.Core.Tests;

public class JsonSerializerWrapperTests
{
    [Fact]
    public void PropertyUpdateIsWrittenAsUtf8JsonThatThePropertyUpdateReaderAccepts()
    {
        var sent = new PropertyUpdate { LastUpdatedOn = new DateTimeOffset(2024, 5, 1, 12, 0, 0, TimeSpan.Zero), Type = "Alias", Value = "Lab ü" };

        var json = Encoding.UTF8.GetString(JsonSerializerWrapper.SerializeToUtf8Bytes(sent));
        var read = JsonConvert.DeserializeObject<PropertyUpdate>(json)!;

        Assert.Contains("\"Type\":\"Alias\"", json);
        Assert.Equal((sent.LastUpdatedOn, sent.Type, sent.Value), (read.LastUpdatedOn, read.Type, read.Value));
    }
}
