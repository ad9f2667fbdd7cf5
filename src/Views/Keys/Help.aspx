<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><title>Key catalogue: help</title></head>
<body>
<h1>Key catalogue</h1>
<p>Every call answers in XML, or in JSON when the Accept header names application/json.</p>
<dl>
  <dt>GET /Keys (or /Keys/Index)</dt>
  <dd>Every key, one page at a time: <code>page</code> (default 1), <code>perPage</code> (default 100).</dd>
  <dt>GET /Keys/Show/{id}</dt>
  <dd>The key with that id; an empty list when there is none.</dd>
  <dt>GET /Keys/Search</dt>
  <dd>The keys that match every parameter given, paged like the list:
    <code>TaxonomicScope</code> and <code>GeographicScope</code> (text; a <code>%</code> matches any run of characters),
    <code>KeyType</code>, <code>Accessibility</code>, <code>Language</code>, <code>Vocabulary</code>,
    <code>TechnicalSkills</code> and <code>Imagery</code> (the id of a lookup term).</dd>
  <dt>GET /Keys/Count</dt>
  <dd>The number of keys that match the same parameters as Search.</dd>
  <dt>DELETE /Keys/Delete/{id}?APIKey={your API key}</dt>
  <dd>Deletes a key you own and returns it; otherwise 403 with the reason.</dd>
  <dt>GET /Keys/Help</dt>
  <dd>This page.</dd>
</dl>
</body>
</html>
