/*
 * Saves a CookieContainer to a file with BinaryFormatter and loads it back, letting
 * deserialization create only System.Net types and a short allow list. Both directions catch
 * exceptions and print only the exception type to the console. A failed load returns a new empty
 * container, so callers never receive null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

internal sealed class CookieStorage
{
    /// <summary>
    /// Framework types outside System.Net that a serialized container's internal tables and cookies
    /// may hold; any other type name stops deserialization.
    /// </summary>
    private static readonly HashSet<string> AllowedTypes = new HashSet<string>
    {
        "System.Collections.Hashtable",
        "System.Collections.SortedList",
        "System.Collections.SortedList+SyncSortedList",
        "System.Collections.SortedList+ValueList",
        "System.Collections.Comparer",
        "System.Globalization.CompareInfo",
        "System.Collections.ArrayList",
        "System.Uri",
        "System.Version",
        "System.DateTime",
        "System.String",
        "System.Object"
    };

    private sealed class CookieTypeBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The type is resolved from the name recorded in the stream; one that cannot be found
            // comes back null and is rejected like a disallowed type.
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            // Every System.Net type is accepted, which covers Cookie, CookieCollection and
            // CookieContainer itself.
            if (type != null && (type.Namespace == "System.Net" || AllowedTypes.Contains(type.FullName)))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in cookie file: " + typeName);
        }
    }

    public static void SaveCookies(string FileName,CookieContainer Cookies)
	
    {
	    // File.Create sits outside the try, so failing to create the file propagates to the
	    // caller, while a serialization failure can leave a partial file behind.
	    using (Stream Write = File.Create(FileName))
	    {
		    try
		    {
		    	
			    BinaryFormatter Formatter = new BinaryFormatter();
			    Formatter.Serialize(Write, Cookies);
		    }
            
		    catch(Exception ex)
		    {
			    Console.Out.WriteLine("Save Cookies " + ex.GetType());
		    }
	    }
    }
    
    /// <summary>
    /// A missing or unreadable file, or a disallowed type, prints the exception type and returns an
    /// empty container.
    /// </summary>
    public static CookieContainer LoadCookies(string FileName){
    	
    	try{
    	using (Stream Read = File.Open(FileName,FileMode.Open))
	    {
		                         
		     BinaryFormatter Formatter = new BinaryFormatter();
		     // The binder must be set before Deserialize so that every type named in the stream
		     // passes through it.
		     Formatter.Binder = new CookieTypeBinder();
             CookieContainer Cookies=(CookieContainer)Formatter.Deserialize(Read);
              return Cookies;
		     
		}
    }
        	catch(Exception ex){
    		Console.Out.WriteLine("Load Cookies " + ex.GetType() );
    		
    			return new CookieContainer();
    	
    		}
    }

}
