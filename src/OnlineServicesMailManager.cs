/*
 * Fetches, deletes and rewards in-game mail by running the "mailsystem" server script with a
 * "Func" name and its arguments. Each public call first asks OnlineServicesManager.IsOnline and,
 * when offline, reports failure without contacting the server. GetMail is generic and turns each
 * returned dictionary into T through DictionaryToObject. GetAllMails and GetMultiplayerMails only
 * fix T and the type filter.
 */
using System.Collections.Generic;
using Bundle = System.Collections.Generic.Dictionary<string, object>;
using List = System.Collections.Generic.List<object>;
using System;
using UnityEngine;

public class OnlineServicesMailManager
{
    /// <summary>
    /// A null or empty mailType leaves out the "type" argument, so the server gets no filter;
    /// GetAllMails relies on this. On success the callback always gets a list. It is empty when the
    /// returned data is not a list, and null only when the script fails or the device is offline.
    /// </summary>
    public void GetMail<T>(string mailType, Action<bool, List<T>> callback) where T : new()
    {
        OnlineServicesManager.IsOnline((bool bOnline) => 
        {
            if(bOnline == true)
            {  
                var param= new Bundle(1){{ "Func", "GetMail" }};
                if(!string.IsNullOrEmpty(mailType))
                {
                    param.Add("type", mailType);
                }
                GamedoniaScripts.Run("mailsystem", param, (bool bSuccess, object data) => 
                {
                    if(bSuccess==true)
                    {
                        List<T> mailList = new List<T>();
                        List mailsDictList = data as List;
                        if(mailsDictList!=null)
                        {                            
                            foreach(object mailData in mailsDictList)
                            {
                                Dictionary<string,object> mailObjectData= mailData as Dictionary<string,object>;
                                // Each element is cast to a dictionary and converted on its own,
                                // so the list keeps the order the server returned.
                                T mailParsedData = OnlineServicesManager.DictionaryToObject<T>(mailObjectData);
                                mailList.Add(mailParsedData);
                            }
                        }
                        callback(true,mailList);
                    }
                    else if(callback != null)
                    {
                        callback(false,null);
                    }
                } );
            }
            else
            {
                if(callback != null)
                {
                    callback(false,null);
                }
                Debug.LogWarning("No internet connection available");
            }

        });
    }

    /// <summary>
    /// Fetches every mail type as MailData by passing a null filter.
    /// </summary>
    public void GetAllMails(Action<bool, List<MailData>> callback)
    {
        GetMail<MailData>(null,callback);
    }

    /// <summary>
    /// Fetches only "multiplayer" mail, parsed as MultiplayerMailData.
    /// </summary>
    public void GetMultiplayerMails(Action<bool, List<MultiplayerMailData>> callback)
    {
        GetMail<MultiplayerMailData>("multiplayer",callback);
    }

    public void DeleteMail(string mailId, Action<bool> callback)
    {
        OnlineServicesManager.IsOnline((bool bOnline) => 
        {
            if(bOnline == true)
            {  
                var param= new Bundle(1){{ "Func","DeleteMail"}};
                param.Add("mailId", mailId);
                GamedoniaScripts.Run("mailsystem", param, (bool bSuccess, object data) => 
                {
                    callback(bSuccess);
                });
            }
            else
            {
                if(callback != null)
                {
                    callback(false);
                }
                Debug.LogWarning("No internet connection available");
            }

        });
    }

    /// <summary>
    /// The enum value is sent by name through ToString, so the server receives the member name, not
    /// its number.
    /// </summary>
    public void DeleteMailsByType(MailData.MailType eType, Action<bool> callback)
    {
        OnlineServicesManager.IsOnline((bool bOnline) => 
        {
            if(bOnline == true)
            {  
                var param= new Bundle(1){{ "Func","DeleteMailsByType"}};
                param.Add("type", eType.ToString());
                GamedoniaScripts.Run("mailsystem", param, (bool bSuccess, object data) => 
                {
                    callback(bSuccess);
                });
            }
            else
            {
                if(callback != null)
                {
                    callback(false);
                }
                Debug.LogWarning("No internet connection available");
            }

        });
    }

    /// <summary>
    /// Asks the server to grant the mail's reward. Only the success flag is passed on; any data the
    /// script returns is dropped, so callers must refresh the profile to see the reward.
    /// </summary>
    public void RewardMail(string mailId, Action<bool> callback)
    {
        OnlineServicesManager.IsOnline((bool bOnline) => 
        {
            if(bOnline == true)
            {  
                var param= new Bundle(1){{ "Func","RewardMail"}};
                param.Add("mailId", mailId);
                GamedoniaScripts.Run("mailsystem", param, (bool bSuccess, object data) => 
                {
                    callback(bSuccess);
                });
            }
            else
            {
                if(callback != null)
                {
                    callback(false);
                }
                Debug.LogWarning("No internet connection available");
            }

        });
    }
}
