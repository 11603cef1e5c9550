using System;
using System.IO;
using Obretor.Net.Tools.SDK.Core;
using Xunit;

namespace ExpoAcc.Tests
{
    public class CoreTests
    {
        [Fact]
        public void CombineWinPathJoinsWithOneBackslash()
        {
            Assert.Equal(@"C:\dati\Log\Tools", PathsUtils.CombineWinPath(@"C:\dati\", @"\Log\Tools"));
        }
    }
}
