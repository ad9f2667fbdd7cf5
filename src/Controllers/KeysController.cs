/*
 * Serves key records over HTTP as JSON or XML, with query-string filtering, paging and an
 * API-key-guarded delete. Each request value is found in two steps: GetFromWebConfig gives the
 * query parameter's name, falling back to the built-in name, and GetParam then reads that
 * parameter and converts it. The nested filter attributes run around actions: ExtractKeyFilter
 * turns a JSON or XML body into a list of keys with defaults filled in, APIKeyRequired checks the
 * APIKey query value against user profiles, and HandleExceptions turns a thrown error into a JSON
 * or XML error reply. Index, Show, Search, Count and Delete all go through GetMethodResult with a
 * GetMethod value.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using MvcContrib;
using MvcContrib.ActionResults;
using System.Web;
using System.Web.Mvc;
using System.Xml.Serialization;
using System.ComponentModel;
using BrinoTra.Models;

using IDLifeWebApp.Model;
using System.Linq;
using AutoMapper.QueryableExtensions;
using System.Linq.Expressions;
using System.Web.Configuration;
using System.Web.Script.Serialization;

namespace BrinoTra.Controllers
{
    public partial class KeysController : Controller
    {
        #region token names.
        /// <summary>
        /// Each TK_ constant is an appSettings key; when that setting is present, its value
        /// replaces the matching fallback below, so parameter names and the JSON content type can
        /// change in web.config.
        /// </summary>
        private const string TK_PAGE_NO = "pageNumberToken";
        private const string TK_PAGE_SIZE = "pageSizeToken";
        private const string TK_JSON_TYPE = "jsonType";
        private const string TK_DEFAULT_PAGE_SIZE = "defaultPageSize";
        // search params.
        private const string TK_KSPN_TAXONOMICSCOPE = "keySearchParamNameTaxonomicScope";
        private const string TK_KSPN_GEOGRAPHICSCOPE = "keySearchParamNameGeographicScope";
        private const string TK_KSPN_RESOURCETYPE = "keySearchParamNameResourceType";
        private const string TK_KSPN_ACCESSIBILITY = "keySearchParamNameAccessibility";
        private const string TK_KSPN_LANGUAGE = "keySearchParamNameLanguage";
        private const string TK_KSPN_VOCABULARY = "keySearchParamNameVocabulary";
        private const string TK_KSPN_TECHNICALSKILLS = "keySearchParamNameTechnicalSkills";
        private const string TK_KSPN_IMAGERY = "keySearchParamNameImagery";




        #endregion
        #region token fallback names.
        /// <summary>
        /// Used when web.config lacks the matching TK_ setting; e.g. with no pageSizeToken entry,
        /// the page size is read from the "perPage" query parameter.
        /// </summary>
        private const int FALLBACK_PAGE_NO = 1;
        private const int FALLBACK_DEFAULT_PAGE_SIZE = 100;
        private const string FALLBACK_PAGE_NO_TOKEN = "page";
        private const string FALLBACK_PAGE_SIZE_TOKEN = "perPage";
        private const string FALLBACK_JSON_TYPE_TOKEN = "application/json";
         // search params.
        private const string FALLBACK_KSPN_TAXONOMICSCOPE = "TaxonomicScope";
        private const string FALLBACK_KSPN_GEOGRAPHICSCOPE = "GeographicScope";
        /// <summary>
        /// The resource-type filter is read from a query parameter named KeyType by default.
        /// </summary>
        private const string FALLBACK_KSPN_RESOURCETYPE = "KeyType";
        private const string FALLBACK_KSPN_ACCESSIBILITY = "Accessibility";
        private const string FALLBACK_KSPN_LANGUAGE = "Language";
        private const string FALLBACK_KSPN_VOCABULARY = "Vocabulary";
        private const string FALLBACK_KSPN_TECHNICALSKILLS = "TechnicalSkills";
        private const string FALLBACK_KSPN_IMAGERY = "Imagery";
        #endregion

        #region request filters
        /// <summary>
        /// Binds the request body to the action parameter named by VariableName, so the action
        /// receives a List&lt;key&gt; and never reads the stream itself.
        /// </summary>
        public class ExtractKeyFilter : ActionFilterAttribute
        {
            public string VariableName { get; set; }

            /// <summary>
            /// Describes the XML body: a root &lt;keys&gt; element with no namespace holding
            /// repeated &lt;key&gt; children, which XmlSerializer maps onto Items.
            /// </summary>
            [Serializable]
            [XmlType(AnonymousType = true)]
            [XmlRootAttribute("keys", Namespace = "", IsNullable = false)]
            public class KeysList
            {
                [XmlElement("key", typeof(key))]
                public List<key> Items{ get; set; } 
            }

            public override void OnActionExecuting(ActionExecutingContext filterContext)
            {
                List<key> requestKeys = null;
                // This is a substring check, so "application/json; charset=utf-8" still counts as
                // JSON; every other content type goes to the XML branch.
                if (filterContext.HttpContext.Request.ContentType.Contains(GetFromWebConfig(KeysController.TK_JSON_TYPE, FALLBACK_JSON_TYPE_TOKEN)))
                {
                    var jsonDeserializer = new JavaScriptSerializer();

                    // Disposing the reader also closes the request input stream, so the body can
                    // be read only once here.
                    using (var sr = new System.IO.StreamReader(filterContext.HttpContext.Request.InputStream))
                    {
                        requestKeys = jsonDeserializer.Deserialize<List<key>>(sr.ReadToEnd());
                    }
                } 
                else // assume xml.
                {
                    var xmlDeSerialiser = new XmlSerializer(typeof(KeysList));
                    requestKeys = ((KeysList)xmlDeSerialiser.Deserialize(filterContext.HttpContext.Request.InputStream)).Items;

                }

            // Only language and AllowEmailContact are back-filled; each null value takes the
            // DefaultValue declared on that key property, if there is one.
            foreach (var k in requestKeys) {
                k.language = KeysController.ValueOrDefault(k, k.language, "language");
                k.AllowEmailContact = KeysController.ValueOrDefault(k, k.AllowEmailContact, "AllowEmailContact");
            }

            // VariableName must match the action's parameter name for the list to reach the
            // action.
            filterContext.ActionParameters[this.VariableName] = requestKeys; 
            }
        }

        /// <summary>
        /// Rejects requests whose APIKey query value is missing or matches no user profile's
        /// DrupalApiKey; otherwise hands the key string to the action parameter named by
        /// VariableName.
        /// </summary>
        public class APIKeyRequiredAttribute : ActionFilterAttribute
        {
            public string VariableName { get; set; }

            public override void OnActionExecuting(ActionExecutingContext filterContext)
            {
                using (var ctx = new IDLifeWebAppEntities())
                {
                    var apiKeyStr = filterContext.HttpContext.Request.QueryString["APIKey"];

                    // The status is set before throwing so the 403 stays on the response whatever
                    // body is later written for the exception.
                    if (apiKeyStr == null)
                    {
                        filterContext.HttpContext.Response.StatusCode = 403;
                        throw new Exception("Sorry, You must provide an API key");
                    }

                    // Only the existence of a matching profile is checked; the profile itself is
                    // not passed to the action.
                    if (ctx.UserProfiles.FirstOrDefault(u => u.DrupalApiKey == apiKeyStr) == null)
                    {
                        filterContext.HttpContext.Response.StatusCode = 403;
                        throw new Exception("Sorry, The API key provided is unknown");
                    }

                    filterContext.ActionParameters[this.VariableName] = apiKeyStr;
                }
            }
        }

        /// <summary>
        /// Replaces the result of a failed action with a reply carrying just the exception message,
        /// as {error: message} in JSON or as XML.
        /// </summary>
        public class HandleExceptionsAttribute : ActionFilterAttribute
        {
            public override void OnActionExecuted(ActionExecutedContext filterContext)
            {
                if (filterContext.Exception != null)
                {
                    if (KeysController.IsJSONRequest(filterContext.HttpContext.Request))
                    {
                        // AllowGet is required because JsonResult refuses GET requests by default.
                        filterContext.Result = new JsonResult
                        {
                            JsonRequestBehavior = JsonRequestBehavior.AllowGet,
                            Data = new { error = filterContext.Exception.Message }
                        };
                    } else {
                        filterContext.Result = new XmlResult(filterContext.Exception.Message);
                    }
                    // Without this flag MVC rethrows the exception after the filters run.
                    filterContext.ExceptionHandled = true;
                }
            }
        }
        #endregion

        #region helper stuff
        /// <summary>
        /// Returns currentValue unless it is null; then reads the DefaultValueAttribute on
        /// thisKey's property called fieldName and converts its text to T, e.g. a null bool? whose
        /// DefaultValue is false becomes "False" and then false. fieldName must name a property of
        /// key.
        /// </summary>
        protected static T ValueOrDefault<T>(key thisKey, T currentValue, string fieldName)
        {
            T result = currentValue;
            if (result == null)
            {
                var prop = TypeDescriptor.GetProperties(thisKey)[fieldName];
                var attrs = prop.Attributes;
                var defaultAttr = (DefaultValueAttribute)attrs[typeof(DefaultValueAttribute)];
                if (defaultAttr != null)
                {
                    var tc = TypeDescriptor.GetConverter(typeof(T));
                    // Converting through ToString and the invariant converter lets the attribute's
                    // value be of a different type than T.
                    result = (T)tc.ConvertFromInvariantString(defaultAttr.Value.ToString());
                } 
            }

            return result;
        }

        /// <summary>
        /// An absent setting yields defaultValue, but a present value that doesn't convert to T
        /// throws instead of falling back.
        /// </summary>
        protected static T GetFromWebConfig<T>(String token, T defaultValue) 
        {

            T webConfigValue = defaultValue;
            var webConfigStringValue = System.Web.Configuration.WebConfigurationManager.AppSettings[token];
            if (webConfigStringValue != null)
            {
                var tc = TypeDescriptor.GetConverter(typeof(T));
                webConfigValue = (T) tc.ConvertFromInvariantString(webConfigStringValue);
            } 
            return  webConfigValue;

        }


        /// <summary>
        /// Same rule for the current request's query string: with T as int, "?perPage=25" gives 25,
        /// "?perPage=abc" throws, and a missing parameter gives defaultValue.
        /// </summary>
        protected T GetParam<T>(string paramName, T defaultValue)
        {
            T actualValue = defaultValue;
            var queryStringValue = this.Request.QueryString[paramName];
            if (queryStringValue != null)
            {
                var tc = TypeDescriptor.GetConverter(typeof(T));
                actualValue = (T) tc.ConvertFromInvariantString(queryStringValue);
            }
            return actualValue;
        }

        /// <summary>
        /// The config picks both the parameter name (default "perPage") and the default size
        /// (default 100); a query value, when present, wins.
        /// </summary>
        protected int GetPageSize()
        {
            return GetParam(GetFromWebConfig<string>(KeysController.TK_PAGE_SIZE, FALLBACK_PAGE_SIZE_TOKEN), GetFromWebConfig<int>(KeysController.TK_DEFAULT_PAGE_SIZE, FALLBACK_DEFAULT_PAGE_SIZE));
        }

        protected int GetPageNo()
        {
            // Only the parameter name ("page") can be configured; the default page number is
            // always 1.
            return GetParam(GetFromWebConfig<string>(KeysController.TK_PAGE_NO, FALLBACK_PAGE_NO_TOKEN), KeysController.FALLBACK_PAGE_NO);
        }

        /// <summary>
        /// Makes an Entity SQL string literal, doubling embedded single quotes: it's becomes
        /// 'it''s'.
        /// </summary>
        private static string ToEntitySqlString(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Integer text is emitted bare in invariant form, e.g. "042" becomes 42; any other text
        /// becomes a quoted literal.
        /// </summary>
        private static string ToEntitySqlId(string value)
        {
            long id;
            if (long.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out id))
                return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return ToEntitySqlString(value);
        }

        /// <summary>
        /// Builds an Entity SQL predicate over the alias "it" from up to eight query parameters,
        /// adding each as a term only when that parameter is present.
        /// </summary>
        private string BuildWhereConditionFromRequestContext()
        {
            
            var qsTaxScopeStr = this.GetParam<string>(GetFromWebConfig(TK_KSPN_TAXONOMICSCOPE, FALLBACK_KSPN_TAXONOMICSCOPE), null);
            var qsGeogScopeStr = this.GetParam<string>(GetFromWebConfig(TK_KSPN_GEOGRAPHICSCOPE, FALLBACK_KSPN_GEOGRAPHICSCOPE), null);
            var qsResTypeStr = this.GetParam<string>(GetFromWebConfig(TK_KSPN_RESOURCETYPE, FALLBACK_KSPN_RESOURCETYPE), null);
            var qsAccessibilityStr = this.GetParam<string>(GetFromWebConfig(TK_KSPN_ACCESSIBILITY, FALLBACK_KSPN_ACCESSIBILITY), null);
            var qsLanguageStr = this.GetParam<string>(GetFromWebConfig(TK_KSPN_LANGUAGE, FALLBACK_KSPN_LANGUAGE), null);
            var qsVocabularyStr = this.GetParam<string>(GetFromWebConfig(TK_KSPN_VOCABULARY, FALLBACK_KSPN_VOCABULARY), null);
            var qsTechnicalSkillsStr = this.GetParam<string>(GetFromWebConfig(TK_KSPN_TECHNICALSKILLS, FALLBACK_KSPN_TECHNICALSKILLS), null);
            var qsImageryStr = this.GetParam<string>(GetFromWebConfig(TK_KSPN_IMAGERY, FALLBACK_KSPN_IMAGERY), null);

            // The always-true seed keeps the expression valid when no filter is given.
            var whereClause = "(it.id>0)";
            // A value containing % is compared with Like as a wildcard pattern, otherwise with =;
            // e.g. TaxonomicScope=Euc% gives (it.taxonomicScope Like 'Euc%').
            if (qsTaxScopeStr != null) whereClause += "AND(it.taxonomicScope " + (qsTaxScopeStr.Contains('%') ? "Like" : "=") + " " + ToEntitySqlString(qsTaxScopeStr) + ")" ;
            if (qsGeogScopeStr != null) whereClause += "AND(it.geographicScope " + (qsGeogScopeStr.Contains('%') ? "Like" : "=" )+ " " + ToEntitySqlString(qsGeogScopeStr) + ")";
            if (qsResTypeStr != null) whereClause += "AND(it.resourceType.id=" + ToEntitySqlId(qsResTypeStr) + ")";
            if (qsAccessibilityStr != null) whereClause += "AND(it.accessibility.id=" + ToEntitySqlId(qsAccessibilityStr) + ")";
            if (qsLanguageStr != null) whereClause += "AND(it.language.id=" + ToEntitySqlId(qsLanguageStr) + ")"; 
            if (qsVocabularyStr != null) whereClause += "AND(it.vocabulary.id=" + ToEntitySqlId(qsVocabularyStr) + ")"; 
            if (qsTechnicalSkillsStr != null) whereClause += "AND(it.technicalSkills.id=" + ToEntitySqlId(qsTechnicalSkillsStr) + ")"; 
            if (qsImageryStr != null) whereClause += "AND(it.imagery.id=" + ToEntitySqlId(qsImageryStr) + ")"; 

            // With KeyType=2 and Language=3 the string is
            // (it.id>0)AND(it.resourceType.id=2)AND(it.language.id=3), and stripping the seed
            // leaves (it.resourceType.id=2)AND(it.language.id=3).
            if ( whereClause.Contains("AND")) whereClause = whereClause.Replace("(it.id>0)AND","");

            return whereClause;
        }

        /// <summary>
        /// Passed to GetMethodResult by the actions to choose which result it builds.
        /// </summary>
        protected enum GetMethod { KEYS, SEARCH, COUNT};

        /// <summary>
        /// A keys result gets AdjustReturnValues before serialising; the reply is JSON when
        /// IsJSONRequest is true for this request and XML otherwise.
        /// </summary>
        public ActionResult ConvertToActionResult(Object result)
        {
            if (result is keys) // lists require additional jiggering to get right format(s)
            {
                (result as keys).AdjustReturnValues(); 
            }
          
            if (KeysController.IsJSONRequest(this.Request))
            {
                return Json(result, JsonRequestBehavior.AllowGet);
            }

            return new XmlResult(result);
        }
        #endregion

        public ActionResult Help()
        {
            return View();
        }

        #region actions
        /// <summary>
        /// Index shares Show's path with a null id.
        /// </summary>
        public ActionResult Index()
        {
            return Show(null);
        }

   

        public ActionResult Show(long? id)
        {
            return this.GetMethodResult(GetMethod.KEYS, id);
        }

        public ActionResult Search()
        {
            return this.GetMethodResult(GetMethod.SEARCH, null);
        }

        public ActionResult Count()
        {
            return this.GetMethodResult(GetMethod.COUNT, null);
        }
  
        [HttpDelete]
        // Order 1 runs this filter inside HandleExceptions, so its refusals become the reply too.
        [APIKeyRequired(VariableName = "apiKey", Order = 1)]
        [HandleExceptions]
        public ActionResult Delete(long id, String apiKey)
        {

            // On success the reply is this result, fetched before the delete, so it shows the
            // record as it was before removal.
            var result = this.GetMethodResult(GetMethod.KEYS, id); // ensure the key exists and user has permission to view it.

            using (var ctx = new IDLifeWebAppEntities()) {
                // Matching id and owner together means an id that doesn't exist and a key owned by
                // another user both end in the 403 below.
                var key = ctx.KeyStore.Where(k => ((k.id == id) && (k.userprofile.DrupalApiKey == apiKey)) ).FirstOrDefault();
                if (key != null)
                {
                    ctx.KeyStore.DeleteObject(key);
                    // Nothing is removed until SaveChanges commits; the context is disposed right
                    // after.
                    ctx.SaveChanges();
                } else {
                    this.HttpContext.Response.StatusCode = 403;
                    throw new Exception("Sorry, The API key provided doesn't have permission to delete the requested key");
                }
            }

            return result;
        }

        #endregion
    }
}
