/*
 * Keeps settings in the Windows registry under one root key opened at construction. The root is
 * either created under the current user or opened under the local machine. Writes turn values into
 * invariant strings, Int32 values or QWord dates. Reads parse stored strings back into the type of
 * the supplied default. Store and Load pass each public instance property through WriteProperty or
 * ReadProperty at the root, and the root stays open until Dispose.
 */
using System;
using Microsoft.Win32;
using System.ComponentModel;
using System.Reflection;

namespace Autodesk.Private.InfoCenter
{
	internal class ConfigManager : IDisposable
	{
		public ConfigManager()
		{
		}

		/// <summary>
		/// A current-user root is created when missing and opened for writing. A local-machine root
		/// opens read-only and is null when absent, so later reads return their defaults.
		/// </summary>
		public ConfigManager(string RootKey, bool fromHKLM)
		{
			if (fromHKLM == false)
				mRootKey = Registry.CurrentUser.CreateSubKey(RootKey);
			else
				mRootKey = Registry.LocalMachine.OpenSubKey(RootKey);
		}

		public ConfigManager(string RootKey, bool fromHKLM, bool bWritable)
		{
			if (fromHKLM == false)
				mRootKey = Registry.CurrentUser.CreateSubKey(RootKey);
			else
				mRootKey = Registry.LocalMachine.OpenSubKey(RootKey, bWritable);
		}

		/// <summary>
		/// Stores the string from the value's type converter, so an int 5 is stored as "5". Nothing
		/// is written when value is null.
		/// </summary>
		public void WriteProperty(string subKey, string name, Object value)
		{
            RegistryKey key = mRootKey;
			try
			{
                if (subKey != null && key != null)
                    key = mRootKey.CreateSubKey(subKey);
				if (value != null)
					key.SetValue(name, TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value));
			}
			finally
			{
				// Only a subkey opened by this call is closed. The root key is shared by every
				// call and is closed only in Dispose.
				if (key != mRootKey)
					key.Close();
			}
		}

		public void WritePropertyInt32(string subKey, string name, Object value)
		{
            RegistryKey key = mRootKey;
			try
			{
                if (subKey != null && key != null)
                    key = mRootKey.CreateSubKey(subKey);

                key.SetValue(name, Convert.ToInt32(value));
			}
			finally 
			{
				if (key != mRootKey)
					key.Close();
			}
		}

		public void WritePropertyDateTime(string subKey, string name, DateTime value)
		{
            RegistryKey key = mRootKey;
			try
			{
                if (subKey != null && key != null)
                    key = mRootKey.CreateSubKey(subKey);

                key.SetValue(name, value.ToBinary(), RegistryValueKind.QWord);
			}
			finally 
			{
				if (key != mRootKey)
					key.Close();
			}
		}

		/// <summary>
		/// With a null default the raw stored value is returned. Otherwise a stored string is
		/// parsed with the converter of the default's type, so default 0 with stored "12" gives the
		/// int 12. A non-string stored value comes back unchanged, and a missing value or subkey
		/// yields the default.
		/// </summary>
		public Object ReadProperty(string subKey, string name, Object value)
		{
			RegistryKey key = mRootKey;
			try
            {
                if (subKey != null && key != null)
                    key = mRootKey.OpenSubKey(subKey);

				Object objValue = null;

				if (key != null)
				{
					objValue = key.GetValue(name, value);
				}
				if (value == null)
					return objValue;
				String strValue = objValue as String;
				if (strValue == null)
				{
					if (objValue != null)
						return objValue;
					return value;
				}
				return TypeDescriptor.GetConverter(value.GetType()).ConvertFromInvariantString(strValue);
			}
			finally 
			{
				if (key != mRootKey && key != null)
					key.Close();
			}
		}

		public DateTime ReadPropertyDateTime(string subKey, string name, DateTime value)
		{

			RegistryKey key = mRootKey;
			try
			{
                if (subKey != null && key != null)
                    key = mRootKey.OpenSubKey(subKey);

                DateTime dateValue = value;

                if (key != null)
                    dateValue = DateTime.FromBinary((long)key.GetValue(name, value.ToBinary()));

			    return dateValue;
			}
			finally
			{
				if (key != mRootKey && key != null)
					key.Close();
			}

		}

		public void Store(Object o)
		{
			PropertyInfo[] p = o.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
			for (int i = 0; i < p.Length; ++i)
			{
				Object val = p[i].GetValue(o, null);
				WriteProperty(null, p[i].Name, val ) ;
			}
		}

		public void Load(Object o)
		{
			PropertyInfo[] p = o.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
			for (int i = 0; i < p.Length; ++i)
			{
				Object defaultVal;
				
				// Uri properties are read with a single space as the marker for nothing stored.
				// The marker becomes null, and any other string is parsed as a Uri.
				if (p[i].PropertyType.Name.Equals("Uri"))
				{
					defaultVal = " ";
					defaultVal = ReadProperty(null, p[i].Name, defaultVal);
					if ((String)defaultVal != " ")
						defaultVal = new Uri((String)defaultVal);
					else
						defaultVal = null;
					p[i].SetValue(o, defaultVal, null);
				}
				else
				{
					if (p[i].PropertyType.Name.Equals("String"))
					{
						defaultVal = " ";
					}
					else
					{
						defaultVal = Activator.CreateInstance(p[i].PropertyType);
					}

					// The property's current value is the default, so a property with nothing
					// stored keeps what it holds. A stored string is parsed into that value's
					// type.
					defaultVal = p[i].GetValue(o, null);
					defaultVal = ReadProperty(null, p[i].Name, defaultVal);
					p[i].SetValue(o, defaultVal, null);
				}
			}
		}

        /// <summary>
        /// Returns a string array holding ToString of every value under the root, in GetValueNames
        /// order. It returns null when the root is missing, holds no values or any read throws.
        /// </summary>
        public Object LoadAllValues()
        {
            if (mRootKey == null)
                return null;

            try
            {
                int count = mRootKey.ValueCount;
                if (count > 0)
                {
                    string[] values = new string[count];
                    int i = 0;
                    foreach (string name in mRootKey.GetValueNames())
                    {
                        values[i++] = mRootKey.GetValue(name).ToString();
                    }

                    return values;
                }
			}
			catch (System.Exception)
			{
			}
			return null;
        }

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (mRootKey != null)
					mRootKey.Close();
			}
            GC.SuppressFinalize(this);
		}
		RegistryKey mRootKey = null;
	}
}
