/*
 * Checks the Net.Common models and FormDelegate. A model's ToString gives JSON that ModelFactory
 * reads back, a missing encoding gets its default, truncated JSON throws, and TaskDelegate hands
 * over the exact object it is given.
 */
using System;
using FormDelegate;
using Net.Common;
using Newtonsoft.Json;
using Xunit;

namespace BlogGather.Tests
{
    public class NetCommonTests
    {
        [Fact]
        public void ModelToStringRoundTripsThroughModelFactory()
        {
            BaseModel model = new UserLoginModel { strName = "tom", strPwd = "pw", dtDate = new DateTime(2016, 5, 4, 3, 2, 1) };
            // ToString on a model gives its JSON, with fields under their own names, as the next
            // assert shows.
            string json = model.ToString();
            Assert.Contains("\"strName\":\"tom\"", json);
            UserLoginModel back = ModelFactory.Create<UserLoginModel>(json);
            Assert.Equal("pw", back.strPwd);
            // The date comes back with every part down to the second.
            Assert.Equal(new DateTime(2016, 5, 4, 3, 2, 1), back.dtDate);
        }

        [Fact]
        public void SiteInfoWithoutSeiGetsDefault()
        {
            SiteInfo info = ModelFactory.Create<SiteInfo>("{\"strSiteName\":\"a\",\"Sei\":2}");
            // Sei given as the number 2 reads as GB2312.
            Assert.Equal(SiteEncodeInfo.GB2312, info.Sei);
            info = ModelFactory.Create<SiteInfo>("{\"strSiteName\":\"a\",\"nPageEnd\":3}");
            // When Sei is absent, the default is DEFAULT, while the other fields are still read.
            Assert.Equal(SiteEncodeInfo.DEFAULT, info.Sei);
            Assert.Equal(3, info.nPageEnd);
        }

        [Fact]
        public void MalformedJsonThrows()
        {
            // The JSON is cut off after a property name. ThrowsAny accepts any subtype of
            // JsonException.
            Assert.ThrowsAny<JsonException>(() => ModelFactory.Create<GatherConfigModel>("{\"strSiteName\":"));
        }

        [Fact]
        public void TaskDelegateHandsParaToItsDelegate()
        {
            DelegatePara got = null;
            TaskDelegate task = new TaskDelegate(dp => got = dp);
            DelegatePara para = new DelegatePara { strLog = "line" };
            task.Refresh(para);
            // Refresh passes the same instance, not a copy.
            Assert.Same(para, got);
        }
    }
}
