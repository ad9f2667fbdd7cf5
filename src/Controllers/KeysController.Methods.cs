using System.Linq;
using System.Web;
using System.Web.Mvc;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using BrinoTra.Models;
using IDLifeWebApp.Model;

namespace BrinoTra.Controllers
{
    public partial class KeysController
    {
        private static readonly MapperConfiguration KeyMapping = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<KeyRights, Rights>();
            cfg.CreateMap<Key, key>()
                .ForMember(k => k.keytype, o => o.MapFrom(k => k.resourceType.name))
                .ForMember(k => k.language, o => o.MapFrom(k => k.language.name))
                .ForMember(k => k.accessibility, o => o.MapFrom(k => k.accessibility.name))
                .ForMember(k => k.vocabulary, o => o.MapFrom(k => k.vocabulary.name))
                .ForMember(k => k.technicalskills, o => o.MapFrom(k => k.technicalSkills.name))
                .ForMember(k => k.imagery, o => o.MapFrom(k => k.imagery.name));
        });

        /// <summary>
        /// True when the Accept header names the configured JSON type; no Accept header means XML.
        /// </summary>
        protected static bool IsJSONRequest(HttpRequestBase request)
        {
            var accept = request.Headers["Accept"];
            return accept != null && accept.Contains(GetFromWebConfig(TK_JSON_TYPE, FALLBACK_JSON_TYPE_TOKEN));
        }

        /// <summary>
        /// KEYS gives the key with that id, or every key without one; SEARCH the keys matching the
        /// request's query; both one page, ordered by id. COUNT gives the number of matching keys.
        /// </summary>
        protected ActionResult GetMethodResult(GetMethod method, long? id)
        {
            using (var ctx = new IDLifeWebAppEntities())
            {
                IQueryable<Key> query = ctx.KeyStore;
                if (method != GetMethod.KEYS) query = ctx.KeyStore.Where(BuildWhereConditionFromRequestContext());
                else if (id != null) query = query.Where(k => k.id == id);

                if (method == GetMethod.COUNT) return ConvertToActionResult(query.Count());

                var pageSize = GetPageSize();
                var page = query.OrderBy(k => k.id).Skip((GetPageNo() - 1) * pageSize).Take(pageSize)
                    .ProjectTo<key>(KeyMapping).ToList();
                return ConvertToActionResult(new keys(page));
            }
        }
    }
}
