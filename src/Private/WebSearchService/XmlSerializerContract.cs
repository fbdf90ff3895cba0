#pragma warning disable 1591

namespace Microsoft.Xml.Serialization.GeneratedAssembly {
    using System;
    using System.Collections;
    using System.Xml.Serialization;
    using SubAware = Autodesk.Private.SubAwareService;
    using WebSearch = Autodesk.Private.WebSearchService;
    
    
    /// <summary>
    /// The contract the framework looks for in the assembly named by XmlSerializerAssembly: it hands the SOAP proxies
    /// SearchService and webservices the serializers compiled into this assembly, four per method (request, response,
    /// in headers, out headers), keyed as the framework keys each method's mappings.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    public class XmlSerializerContract : XmlSerializerImplementation {
        
        private Hashtable typedSerializers = null;
        
        public override Hashtable TypedSerializers {
            get {
                lock (this) {
                    if (typedSerializers == null) {
                        Hashtable _tmp = new Hashtable();
                        Add(_tmp, typeof(WebSearch.SearchService), "searchContent", new WebSearch.ArrayOfObjectSerializer(), new WebSearch.ArrayOfObjectSerializer1(), new WebSearch.ArrayOfObjectSerializer2(), new WebSearch.ArrayOfObjectSerializer3());
                        Add(_tmp, typeof(SubAware.webservices), "getSubAwareStatus", new SubAware.ArrayOfObjectSerializer(), new SubAware.ArrayOfObjectSerializer1(), new SubAware.ArrayOfObjectSerializer2(), new SubAware.ArrayOfObjectSerializer3());
                        Add(_tmp, typeof(SubAware.webservices), "getElearningCourses", new SubAware.ArrayOfObjectSerializer4(), new SubAware.ArrayOfObjectSerializer5(), new SubAware.ArrayOfObjectSerializer6(), new SubAware.ArrayOfObjectSerializer7());
                        typedSerializers = _tmp;
                    }
                }
                return typedSerializers;
            }
        }
        
        private static void Add(Hashtable table, Type proxy, string method, params XmlSerializer[] serializers) {
            string key = proxy.FullName + ":" + proxy.GetMethod(method);
            table[key] = serializers[0];
            table[key + ":Response"] = serializers[1];
            table[key + ":InHeaders"] = serializers[2];
            table[key + ":OutHeaders"] = serializers[3];
        }
        
        public override bool CanSerialize(Type type) {
            return type == typeof(WebSearch.SearchService) || type == typeof(SubAware.webservices);
        }
    }
}

#pragma warning restore 1591
