/*
 * Checks deletion against the running host: the owner's API key removes key 3 and gets it back as
 * XML, while missing, unknown or non-owning keys get 403 with a message and the key survives.
 */
using System.Net;
using System.Net.Http;
using Xunit;

namespace BrinoTra.Tests
{
    public class DeleteTests : IClassFixture<ServiceFixture>
    {
        readonly ServiceFixture service;

        public DeleteTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void OwnerDeletesKeyAndGetsItBack()
        {
            var reply = service.Send(HttpMethod.Delete, "/Keys/Delete/3?APIKey=owner-key");
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            Assert.Contains("<title>Birdlike things</title>", reply.Content.ReadAsStringAsync().Result);
            // Show on a deleted id returns an empty list rather than an error, which is what
            // proves the row is gone.
            Assert.Empty(service.Keys("/Keys/Show/3"));
        }

        /// <summary>
        /// Key 1 belongs to profile 1, so other-key is refused; only that case asks for JSON, where
        /// the message becomes an error property with its apostrophe escaped. Id 99 has no row, yet
        /// the expected refusal is the permission message.
        /// </summary>
        [Theory]
        [InlineData("/Keys/Delete/1", false, "<string>Sorry, You must provide an API key</string>")]
        [InlineData("/Keys/Delete/1?APIKey=nobody", false, "<string>Sorry, The API key provided is unknown</string>")]
        [InlineData("/Keys/Delete/1?APIKey=other-key", true, "{\"error\":\"Sorry, The API key provided doesn\\u0027t have permission to delete the requested key\"}")]
        [InlineData("/Keys/Delete/99?APIKey=owner-key", false, "doesn't have permission")]
        public void RefusalsGive403WithTheMessageAndKeepTheKey(string path, bool json, string body)
        {
            var reply = service.Send(HttpMethod.Delete, path, json);
            Assert.Equal(HttpStatusCode.Forbidden, reply.StatusCode);
            Assert.Contains(body, reply.Content.ReadAsStringAsync().Result);
            Assert.Single(service.Keys("/Keys/Show/1"));
        }
    }
}
