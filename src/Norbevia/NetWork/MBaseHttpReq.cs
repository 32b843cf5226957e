/*
 * Base component for one-shot HTTP POST requests. A subclass fills postParam in ConstructParam and
 * supplies GetURL, StartRequest runs the Post coroutine, and the outcome reaches OnNetFinish or
 * OnNetError. Transport errors are retried through TryAgain on the same component. Either final
 * callback destroys the hosting GameObject, so each instance serves one logical request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Norbevia.Comm;
using NorbeviaUnityPay;

namespace Norbevia.NetWork
{
	abstract class MBaseHttpReq : MonoBehaviour
	{
		public const string TAG = "MBaseHttpReq";

		public const int MAX_TRY_TIME = 3;
		public const int TIME_OUT = 15;
		public const long HTTP_OK = 200;

		/// <summary>
		/// Counts retries already made; TryAgain increments it and resets it to zero once the
		/// retries run out.
		/// </summary>
		protected int reqTime = 0;

        protected Dictionary<string, string> postParam = new Dictionary<string, string>();


		public IMNetObserver NetObserver{ get; set;}
		public MNetResult NetResult{ get; set;}

		public abstract void OnNetFinish(string response);
		public abstract void OnNetError(string errInfo);

		//构造url和post参数
		public abstract string GetURL();
		public abstract void ConstructParam();


		protected string HttpReqType
		{
			get
			{
				// Non-release environments whose name contains "_http" use plain http; every other
				// case uses https.
				return DC.NetCfg.ReqWithHttp() ? "http://":"https://";
			}
		}

		WWW www;

		//start请求
		public void StartRequest()
		{
			try
			{
				StartCoroutine(Post());
			}
			catch(Exception e)
			{
				ULog.LogError(TAG,e.Message);
			}
		}

		//post
		IEnumerator Post() {
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Charset","UTF-8");
			// ConstructParam runs again on every retry, so subclasses must handle repeated calls;
			// postParam keys are overwritten rather than added.
			ConstructParam();
			string postData = CommTools.Map2String(this.postParam);
			byte[] body = System.Text.Encoding.UTF8.GetBytes(postData);
			
			www = new WWW(GetURL(),body,headers);
			ULog.Log(TAG, "requestData: "+postData);
			yield return www;
			// A reply with no transport error but an empty body is reported as an error at once,
			// without a retry.
			if(string.IsNullOrEmpty(www.error))
			{
				string responseData = www.text;
				if(!String.IsNullOrEmpty(responseData)){
                    ULog.Log(TAG, "response data: "+responseData);
                    CallbackNetFinished(responseData);
				}else{
                    CallbackNetError("Network response data is null !");
				}
				www.Dispose();
			}
			else
			{
				string errorInfo = www.error;
				www.Dispose();
				TryAgain(errorInfo);
			}
			
		}

		public void TryAgain(string errInfo)
		{
			// The post-increment compares the old value, so reqTime 0, 1 and 2 pass: three
			// retries, four attempts in all, before the error is reported.
			if(reqTime++<MAX_TRY_TIME)
			{
                ULog.Log(TAG,"NetTryTimes = "+reqTime+",MAX_TRY_TIME = "+MAX_TRY_TIME);
				StartRequest();
			}
			else
			{
				reqTime=0;
				CallbackNetError(errInfo);
			}
		}

        private void CallbackNetError(string errInfo)
        {
            OnNetError(errInfo);
            Destroy(this.gameObject);
        }

        private void CallbackNetFinished(string responseData)
        {
            OnNetFinish(responseData);
            Destroy(this.gameObject);
        }
	}
}
