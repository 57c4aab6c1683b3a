/*
 * Describes the API's JSON replies: a status and reason, plus a typed result in each subclass.
 * Validate turns an error status into an exception chosen by the exact reason text. The container,
 * measurement and token subclasses also reject a missing result with NoDataException.
 * JsonResponseAlerts has no status fields or Validate.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Android.Content;


namespace com.synonix.shared
{
    public class JsonResponse
    {
        public string status;
        public string reason;
     
        public virtual void Validate()
        {
            // Only status "error" throws, and any other status passes. A null status throws
            // NullReferenceException here.
            if (status.Equals("error"))
            {
                if (reason == null)
                {
                    throw new Exception("Unknown Error");
                }

                // Reasons are compared exactly and case-sensitively. A reason that matches none of
                // these becomes a plain Exception with its text.
                if (reason.Equals("Invalid credentials"))
                {
                    throw new InvalidCredentialsException(reason);
                }                    

                if (reason.Equals("Invalid api token"))
                {
                    throw new InvalidApiTokenException(reason);
                }
                    

                if (reason.Equals("Invalid permissions"))
                {
                    throw new InvalidPermissionsException(reason);
                }
                    

                if (reason.Equals("Web Exception"))
                {
                    throw new WebException("Web Exception");
                }
                    

                throw new Exception(reason);
            }
        }
    }

    public class JsonResponseAlerts {
        public IList<DAlert> result;

    }
    
    public class JsonResponseContainer : JsonResponse
    {
        public Container result;
    }
    
    public class JsonResponseApplianceActivities : JsonResponse
    {
        public IList<ApplianceActivity> result;
    }


    public class JsonResponseContainers : JsonResponse
    {
        public IList<Container> result;

        public override void Validate()
        {
            // The base check runs first, so an error reply throws its specific exception rather
            // than NoDataException.
            base.Validate();
            if (result == null)
            {
                throw new NoDataException("No Containers assigned");
            }
        }
    }
    
    public class JsonResponseDictionary : JsonResponse
    {
        public Dictionary<string, bool> result;
    }
    
    public class UpdateMode : JsonResponse
    {
        public string result;
    }
    
    public class JsonResponseMeasurements : JsonResponse
    {
        public IList<ConsumptionSeries> result;
        
        public override void Validate()
        {
            base.Validate();
            if (result == null)
            {
                throw new NoDataException("No Data Available");
            }
        }
    }
}
