using System;
using System.Collections.Generic;
using App;
using Xunit;

namespace Tests.App
{
    /// <summary>The settings documents of the forms a page opens, read as PageActivity2 reads them.</summary>
    public class SettingsCollectionTests
    {
        [Fact]
        public void Settings_are_read_from_the_parameters_and_a_document_the_store_lacks_is_passed_over()
        {
            SettingsDocument2 settings = new SettingsDocument2();
            settings.LoadXml("<workforce:IntelliWorker xmlns:workforce='urn:w'><workforce:IwParameters IwXUnits='u' IwYUnits='p' workforce:IwExtra2='T1' /></workforce:IntelliWorker>");
            SettingsCollection collection = new SettingsCollection(new List<Guid>());
            collection.Add(null);
            collection.Add(settings);

            Assert.True(settings.HasCredentials);
            Assert.True(collection.ContainsValue("IwXUnits"));
            Assert.Equal("T1", collection.PrimaryValue);
        }
    }
}
