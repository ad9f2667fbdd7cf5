/*
 * Reads keys from the running host over HTTP and checks help, listing, paging, lookup by id,
 * search and count, mostly through the XML form and once through JSON.
 */
using System.Net.Http;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using Xunit;

namespace BrinoTra.Tests
{
    public class ReadTests : IClassFixture<ServiceFixture>
    {
        readonly ServiceFixture service;

        public ReadTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void StartServesHelpAndTheRootList()
        {
            var help = service.Send(HttpMethod.Get, "/Keys/Help");
            Assert.Equal("text/html", help.Content.Headers.ContentType.MediaType);
            Assert.Contains("/Keys/Search", help.Content.ReadAsStringAsync().Result);
            // The bare root URL falls to the default Keys/Index route and lists all three fixture
            // keys in id order.
            Assert.Equal(new[] { "1", "2", "3" }, ServiceFixture.Ids(service.Keys("/")));
        }

        [Fact]
        public void ListPagesAndAdjustsKeys()
        {
            var first = service.Keys("/Keys?perPage=2");
            Assert.Equal(new[] { "1", "2" }, ServiceFixture.Ids(first));
            Assert.Equal("open@example.org", (string)first[0].Element(ServiceFixture.Ns + "contactemail"));
            Assert.Equal("CC BY", (string)first[0].Element(ServiceFixture.Ns + "CCRights").Element(ServiceFixture.Ns + "text"));
            // Key 2 does not allow email contact, so its address is left out of the element list
            // instead of being sent empty.
            Assert.Null(first[1].Element(ServiceFixture.Ns + "contactemail"));

            // With two per page, page 2 holds only key 3: pages count from 1, so the skip is (2 -
            // 1) * 2 = 2 rows.
            var json = new JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(service.Get("/Keys?perPage=2&page=2", true));
            Assert.Single(json);
            // JavaScriptSerializer turns the JSON number into an int, so it compares equal to 3.
            Assert.Equal(3, json[0]["id"]);
            Assert.Equal("http://localhost:8080/uploads/k3/key.html", json[0]["url"]);
        }

        [Fact]
        public void ShowGivesOneKeyOrAnEmptyList()
        {
            var keys = service.Keys("/Keys/Show/2");
            Assert.Equal(new[] { "2" }, ServiceFixture.Ids(keys));
            Assert.Equal("fr", (string)keys[0].Element(ServiceFixture.Ns + "language"));
            // An unknown id gives an empty keys list, not a not-found status.
            Assert.Empty(service.Keys("/Keys/Show/99"));
        }

        [Fact]
        public void SearchMatchesExactLikeAndLookupIds()
        {
            Assert.Equal(new[] { "1" }, ServiceFixture.Ids(service.Keys("/Keys/Search?TaxonomicScope=Birds")));
            // %25 decodes to %, so Bird% acts as a prefix pattern and matches Birds and Birdlike
            // but not Beetles; without it only the exact value Birds matches.
            Assert.Equal(new[] { "1", "3" }, ServiceFixture.Ids(service.Keys("/Keys/Search?TaxonomicScope=Bird%25")));
            // Lookup fields are matched by row id, so Language=2 means the fr row.
            Assert.Equal(new[] { "2" }, ServiceFixture.Ids(service.Keys("/Keys/Search?Language=2&GeographicScope=France")));
        }

        [Fact]
        public void CountCountsMatchingKeys()
        {
            Assert.Contains("<int>3</int>", service.Get("/Keys/Count"));
            // XML wraps the count in an int element, while JSON returns the bare number; Br%
            // matches only key 1's Britain.
            Assert.Equal("1", service.Get("/Keys/Count?GeographicScope=Br%25", true));
        }
    }
}
