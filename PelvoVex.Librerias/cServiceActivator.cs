using System;
using System.Runtime.Remoting;

namespace PelvoVex.Librerias
{
	/// <summary>
	/// cServiceActivator Way
	/// </summary>
	public class cServiceActivator
	{
		/// <summary>
		/// Constructor, does nothing
		/// </summary>
		public cServiceActivator()
		{        
		}

		/// <summary>
		/// Get an instance of the type specified(assumes server type)
		/// </summary>
		/// <param name="t">Intrface that the server activator can return</param>
		/// <returns>Instance of the server object</returns>
		protected static Object ActivateInterface(System.Type t)
		{
			// Searches client entries, then well-known service entries, then activated service
			// entries; the first match wins.
			try
			{
				//first lets check our wellknown client types, <client url=""> with wellknown attributes
				foreach (WellKnownClientTypeEntry entry in RemotingConfiguration.GetRegisteredWellKnownClientTypes())
				{
					if (entry != null && entry.ObjectType != null)
					{
						// Matches the exact type, or any configured type that implements an
						// interface with t's full name.
						if (entry.ObjectType.Equals(t) || entry.ObjectType.GetInterface(t.FullName) != null)
						{
							//this type is listed as wellknown client, get an instance
							return Activator.GetObject(entry.ObjectType, entry.ObjectUrl);
						}
					}
				}

				//lets check our registered wellknown server types, <service> <wellknown>
				foreach(WellKnownServiceTypeEntry y in RemotingConfiguration.GetRegisteredWellKnownServiceTypes())
				{
					if (y != null && y.ObjectType != null)
					{
						if (y.ObjectType.Equals(t) || y.ObjectType.GetInterface(t.FullName) != null)
						{
							// Service entries are instantiated locally from the configured type
							// name rather than reached through a proxy.
							return y.ObjectType.Assembly.CreateInstance(y.TypeName);
						}
					}
				}

				//finally, check our registered activated server types <service><activated>
				foreach(ActivatedServiceTypeEntry x in RemotingConfiguration.GetRegisteredActivatedServiceTypes())
				{
					if (x != null && x.ObjectType != null)
					{
						if (x.ObjectType.Equals(t) || x.ObjectType.GetInterface(t.FullName) != null)
						{
							return x.ObjectType.Assembly.CreateInstance(x.TypeName);
						}
					}
				}

				//if we get here, then the type was not registered
				throw new RemotingException(string.Format("La Interface {0} no esta configurada para activación", t.FullName));
			}

			catch(Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Get an instance of the type specified(assumes remote server type)
		/// </summary>
		/// <param name="t">Type of object to activate</param>
		/// <param name="remoteaddr">remote server address(url)</param>
		/// <returns>instance of object with its channel set to point to remoteaddr</returns>
		protected static Object ActivateRemoteInterface(System.Type t, string remoteaddr)
		{
			try
			{
				// Only well-known service entries are searched here; client and activated entries
				// are ignored.
				foreach (WellKnownServiceTypeEntry y in RemotingConfiguration.GetRegisteredWellKnownServiceTypes())
				{
					//lets check our registered wellknown server types, <service> <wellknown>
					if (y != null && y.ObjectType != null)
					{
						if (y.ObjectType.Equals(t) || y.ObjectType.GetInterface(t.FullName) != null)
						{
							UriBuilder ub = new UriBuilder(remoteaddr);
							// Any path in remoteaddr is replaced by the object URI, while scheme,
							// host and port are kept.
							ub.Path = y.ObjectUri;
							return Activator.GetObject(y.ObjectType, ub.ToString());
						}
					}
				}
				//if we get here, then the type was not registered
				throw new RemotingException(string.Format("La Interface {0} no esta configurada para activación", t.FullName));
			}
			
			catch(Exception ex)
			{
				throw ex;
			}
		}
	}
}
