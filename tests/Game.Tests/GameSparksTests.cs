using System.Linq;
using GameSparks;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Xunit;

public class GameSparksTests : GameTest
{
    [Fact]
    public void GeneratedRequestReachesServerAndItsAnswerComesBackOnTheFrame()
    {
        LogEventResponse answer = null;

        new LogEventRequest_GAME_LOAD().Set_WHA(1).Set_LANG("EN").Send(response => answer = response);

        GSData sent = GameSparksServer.Requests.Single();
        Assert.Equal("GAME_LOAD", sent.GetString("eventKey"));
        Assert.Equal(1, sent.GetInt("WHA"));
        Assert.Equal("EN", sent.GetString("LANG"));
        Assert.Null(answer);

        RunFrames(1);

        Assert.False(answer.HasErrors);
        GSData success = answer.ScriptData.GetObject("DATA").GetObject("Success");
        Assert.Equal(1500000000000, success.GetLong("ServerTime"));
    }

    [Fact]
    public void ErrorAnswerReachesHasErrors()
    {
        GameSparksServer.SetError("UNIT_RECRUIT", "{\"error\":\"timeout\"}");
        LogEventResponse answer = null;

        new LogEventRequest_UNIT_RECRUIT().Set_TYPE("VIKING").Set_ID(2).Send(response => answer = response);
        RunFrames(1);

        Assert.True(answer.HasErrors);
        Assert.Equal("timeout", answer.Errors.GetString("error"));
        Assert.Null(answer.ScriptData);
    }
}
