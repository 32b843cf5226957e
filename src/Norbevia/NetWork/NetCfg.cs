/*
 * Resolves the server host and scheme for the current environment and data center from values held
 * in DC. Init seeds two local entries, then ParseIDCInfo adds or replaces the entry for DC.IDC
 * from a JSON mapping. GetDomain, IsRelease and ReqWithHttp read that table and DC.ENV on every
 * call.
 */
using System;
using System.Collections.Generic;
using NorbeviaUnityPay;
using UnityEngine;
using Norbevia.Comm;

namespace Norbevia.NetWork
{
    class NetCfg
	{
		public const string TAG = "NetCfg";
		public const string SANDBOX = "sandbox";
		public const string RELEASE = "release";
		public const string DEV_DOMAIN_LOCAL = "dev.api.paygate.example";
		public const string SANDBOX_DOMAIN_LOCAL = "sandbox.api.paygate.example";

		private Dictionary<string,EnvDomain> idcConfig = new Dictionary<string, EnvDomain>();

		public void Init(){
			// Indexer assignment, rather than Add, keeps a second Init call from throwing on
			// existing keys.
			this.idcConfig["local_dev"] = new EnvDomain(DEV_DOMAIN_LOCAL,DEV_DOMAIN_LOCAL);
			this.idcConfig["local_sandbox"] = new EnvDomain(SANDBOX_DOMAIN_LOCAL,SANDBOX_DOMAIN_LOCAL);
			ParseIDCInfo();
		}
		
		private bool ParseIDCInfo()
		{
			bool result = false;
			if(!String.IsNullOrEmpty(DC.IDCInfo) && !String.IsNullOrEmpty(DC.IDC) && !String.IsNullOrEmpty(DC.ENV))
			{
                ULog.Log(TAG,"IDCInfo: "+DC.IDCInfo);
				// The expected shape is an object keyed by environment, then by data center, whose
				// entry holds k_domain. A missing level leaves the table unchanged and returns
				// false.
				JSONNode node = JSON.Parse(DC.IDCInfo);
				if(node!=null)
				{
					JSONObject envNode = node[DC.ENV].AsObject;
					if(envNode!=null)
					{
						JSONObject idcNode = envNode[DC.IDC].AsObject;
						if(idcNode!=null)
						{
							string domain = idcNode["k_domain"];
							if(!String.IsNullOrEmpty(domain))
							{
								idcConfig[DC.IDC] = this.CreateEnvDomain(domain);
								result = true;
							}
						}
					}
				}
			}
			
			return result;
		}
		
		public string GetDomain()
		{
			string domain = "";
			if(this.idcConfig.ContainsKey(DC.IDC))
			{
				EnvDomain ed = this.idcConfig[DC.IDC];
				if(ed!=null)
				{

					domain = this.IsRelease() ? ed.releaseDomain:ed.sandboxDomain;
				}
			}
			else
			{
                // An unknown data center yields an empty domain, so the request URL carries no
                // host.
                ULog.LogError(TAG, "IdcConfig don't contain: "+DC.IDC);
			}
			
			return domain;
		}
		
		public bool IsRelease()
		{
			return RELEASE.Equals(DC.ENV);
		}
		
		private EnvDomain CreateEnvDomain(string domain)
		{
			// The parsed host goes into the slot GetDomain reads for the same environment:
			// releaseDomain under release, sandboxDomain otherwise.
			return this.IsRelease() ? new EnvDomain(SANDBOX_DOMAIN_LOCAL,domain):new EnvDomain(domain,"");
		}
		
		public bool ReqWithHttp()
		{
			// For example, env "sandbox_http" selects plain http, while release always uses https.
			return (!this.IsRelease()) && DC.ENV.Contains("_http");
		}
    }
	
	class EnvDomain
	{
		public EnvDomain(string _sandboxDomain,string _releaseDomain)
		{
			this.sandboxDomain = _sandboxDomain;
			this.releaseDomain = _releaseDomain;
		}
		
		public string sandboxDomain;
		public string releaseDomain;
	}

	class NetRetCode
	{
		public const int OK = 0;
		public const int ERROR = -1;
		public const int LOG_INVALID = 1018;
		public const int ERROR_5017 = 5017;
		public const int ERROR_1138 = 1138;
    }
}
