using System;
using Xunit;

namespace PageOverlapDisplayCS.Tests
{
    public class SessionTests
    {
        #region (フォームのない文書)
        /// <summary>
        /// A document that has no form: every query gives its default and hide/destroy do nothing.
        /// </summary>
        [Fact]
        public void UnknownDocumentGivesDefaultsAndIsLeftAlone()
        {
            IntPtr doc = new IntPtr(0x7fff0001);

            API.HideMainForm(doc);
            API.DestoryMainForm(doc);

            Assert.False(API.IsShowMainForm(doc));
            Assert.Equal("", API.GetMainFormPDFPath(doc));
            Assert.Equal(-1, API.GetMainFormPDFPageNum(doc));
            Assert.Equal(0, API.GetMainFormTransparency(doc));
        }
        #endregion
    }
}
