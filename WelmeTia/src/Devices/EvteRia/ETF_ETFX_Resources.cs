using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using WelmeTia.Devices.EvteRia.Repository;
using WelmeTia.Properties;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.EvteRia
{
	/// <summary>
	/// This class has the methods of *.ETF,*.ETFX files.
	/// </summary>
	public class ETF_ETFX_Resources
	{
		/// <summary>
		/// Default constructor is not allowed to use.
		/// </summary>
		private ETF_ETFX_Resources()
		{
		}

		/// <summary>
		/// dbContext is needed to load custom files.
		/// </summary>
		private DataContextEvteRiaForLocal dbContext { get; init; }

		/// <summary>
		/// This constructor is for local MonitorApp.
		/// </summary>
		/// <param name="dataContextEvteRia"></param>
		public ETF_ETFX_Resources(DataContextEvteRiaForLocal dataContextEvteRia)
		{
			// STORE THE DB CONTEXT
			dbContext = dataContextEvteRia;
		}

		/// <summary>
		/// This method gets the file of *.ETF,*.ETFX.
		/// If the file is a custom, load it from DB. Otherwise, load from resource text of HARD CODING.
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="methodName"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		public string GetTextOf_ETF_ETFX_File(MethodType methodType, string methodName, string filename)
		{
			// Any name that is not a built-in file for this method type is treated as custom and
			// read from the database, even if it does not exist there.
			if (!Types.IsOriginal_EFT_ETFX_File(methodType, filename))
			{
				// The error text is thrown away, so a failed lookup shows up only as an empty
				// string or the default regular sample text.
				return GetTextOfCustomETF_ETFX_File(methodType, methodName, filename, out _);
			}

			// LINE 1) GET THE RESOURCE FROM THE FILENAME OF DEFAULT RESOURCE FILES
			// LINE 2) RETURN THE TEXT
			return GetOriginalTextOf_ETF_ETFX(methodType, filename);
		}

		/// <summary>
		/// This method gets the file of *.ETF,*.ETFX asynchronously.
		/// If the file is a custom, load it from DB. Otherwise, load from resource text of HARD CODING.
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="methodName"></param>
		/// <param name="filename"></param>
		public async Task<string> GetTextOf_ETF_ETFX_FileAsync(MethodType methodType, string methodName, string filename)
		{
			return await Task.Run(() =>
			{
				return GetTextOf_ETF_ETFX_File(methodType, methodName, filename);
			});
		}

		/// <summary>
		/// This method returns if the file exists or not.
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="methodName"></param>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public bool ETF_ETFX_FileExists(MethodType methodType, string methodName, string fileName)
		{
			// CLEAN THE FILENAME
			methodName = methodName.Trim();
			// Both names are trimmed before the lookup, and the filename comparison ignores case,
			// so a name differing only by padding or case still counts as present.
			fileName = fileName.Trim();

			// GET LIST
			return GetListOf_ETF_ETFX_Files(methodType, methodName).Contains(fileName, StringComparer.OrdinalIgnoreCase);
		}

		public SampleType_ETF_ETFX_Settings GetSampleType_ETF_ETFX_Settings(MethodType methodType, string methodName)
		{
			if (dbContext is not null)
			{
				// Without a database context there are no stored settings, so callers must handle
				// null.
				return dbContext.GetSampleType_ETF_ETFX_Settings(methodName);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// This method gets all filenames of *.ETF,*.ETFX file.
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="methodName"></param>
		/// <returns></returns>
		public List<string> GetListOf_ETF_ETFX_Files(MethodType methodType, string methodName)
		{
			// NEW OBJECT
			List<string> list = [];

			// LIST OF RESOURCE
			IList<string> originalETF_ETFXFilenames = Types.GetOriginal_ETF_ETFX_FileList(methodType);

			// ADD RESOURCE
			if (originalETF_ETFXFilenames is not null)
			{
				// Built-in names come first and custom names follow, and duplicates are not
				// removed.
				list.AddRange(originalETF_ETFXFilenames);
			}

			// GET CUSTOM FILES FROM DB
			if (dbContext is not null)
			{
				// ADD CUSTOM FILES
				list.AddRange(dbContext.GetCustom_ETF_ETFX_List(methodName));
			}

			// RETURN
			return list;
		}

		/// <summary>
		/// This method gets all filenames of *.ETF,*.ETFX file.
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="methodName"></param>
		/// <returns></returns>
		public async Task<List<string>> GetListOf_ETF_ETFX_FilesAsync(MethodType methodType, string methodName)
		{
			return await Task.Run(() =>
			{
				return GetListOf_ETF_ETFX_Files(methodType, methodName);
			});
		}

		public Dictionary<string, string> GetListOfAll_ETF_ETFX_Text(MethodType methodType, string methodName)
		{
			// NEW OBJECT
			Dictionary<string, string> dictionary = [];

			// LOAD TEXT OF EACH FILE
			foreach (var filename in GetListOf_ETF_ETFX_Files(methodType, methodName))
			{
				// Add throws if the same filename appears twice, for example a custom file named
				// like a built-in file or a name listed twice in the database.
				dictionary.Add(filename, GetTextOf_ETF_ETFX_File(methodType, methodName, filename));
			}

			// RETURN
			return dictionary;
		}

		/// <summary>
		/// This method gets the text of a custom *.ETF or *.ETFX file.
		/// If it is null, load the Hard coding resource.
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="methodName"></param>
		/// <param name="filename"></param>
		/// <param name="errInfo"></param>
		/// <returns></returns>
		public string GetTextOfCustomETF_ETFX_File(MethodType methodType, string methodName, string filename, out string errInfo)
		{
			// RESULT
			string result = string.Empty;

			// CHECK DB CONTEXT
			if (dbContext is not null)
			{
				// GET TEXT FROM DATABASE
				result = dbContext.GetText_CustomETF_ETFX_File(methodName, filename, out errInfo);

				// IF IT IS NOT SET
				if (string.IsNullOrWhiteSpace(result))
				{
					// GET THE TEXT OF THE DEFAULT REGULAR SAMPLE
					result = GetDefaultTextOfSample_ETF_ETFX(methodType, SampleTypeOf26002700.RegularSample);
				}
			}
			else
			{
				// With no database, the result stays an empty string and no fallback text is
				// loaded.
				errInfo = "No opened database.";
			}

			// RETURN RESULT
			return result;
		}

		/// <summary>
		/// This method gets the text of a custom *.ETF or *.ETFX file.
		/// If it is null, load the Hard coding resource.
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="methodName"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		public async Task<string> GetTextOfCustomETF_ETFX_FileAsync(MethodType methodType, string methodName, string filename)
		{
			return await Task.Run(() =>
			{
				return GetTextOfCustomETF_ETFX_File(methodType, methodName, filename, out _);
			});
		}

		/// <summary>
		/// This method returns the default text of file of 'Flush' sample type.
		/// </summary>
		/// <param name="methodType"></param>
		/// <returns></returns>
		public string GetDefaultTextOfFlush_ETF_ETFX(MethodType methodType)
		{
			return GetOriginalTextOf_ETF_ETFX(methodType, Types.GetDefault_Flush_Filename(methodType));
		}

		/// <summary>
		/// This method returns the default text of file of the given sample type.
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="sampleType"></param>
		/// <returns></returns>
		public string GetDefaultTextOfSample_ETF_ETFX(MethodType methodType, SampleTypeOf26002700 sampleType)
		{
			return GetOriginalTextOf_ETF_ETFX(methodType, Types.GetDefault_ETF_ETFX_FileName_ForSampleRow(methodType, sampleType));
		}

		/// <summary>
		/// This method gets the text of the default resource file of *.ETF,*.ETFX.
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		public string GetOriginalTextOf_ETF_ETFX(MethodType methodType, string filename)
		{
			return GetTextOfETFFileFromResourceKey(GenerateResourceKey(methodType, filename));
		}

		/// <summary>
		/// This method generates the key to access the resource.
		/// </summary>
		/// <param name="methodType"></param>
		/// <param name="filename">filename is without .ETF,.ETFX extension.</param>
		/// <returns></returns>
		internal static string GenerateResourceKey(MethodType methodType, string filename)
		{
			// The key is the method name, a backslash and the trimmed filename with no extension,
			// for example a file named Flush under its method name.
			return Types.GetMethodName(methodType) + "\\" + filename.Trim();
		}

		/// <summary>
		/// This method get the text from the resource key.
		/// </summary>
		/// <param name="resourceKey"></param>
		/// <returns></returns>
		internal static string GetTextOfETFFileFromResourceKey(string resourceKey)
		{
			return GetResourceTextFromResourceKey(resourceKey);
		}

		/// <summary>
		/// This method gets the text of *.ETF, *.ETFX file from the resource.
		/// </summary>
		/// <param name="resourceKey"></param>
		/// <returns></returns>
		internal static string GetResourceTextFromResourceKey(string resourceKey)
		{
			// CHECK IF RESOURCE FILENAME IS NOT BLANK
			if (!string.IsNullOrWhiteSpace(resourceKey))
			{
				// GET THE RESOURCE SET THAT IS LATEST REVISED POINTER (non - specific culture)
				if (Resources.ResourceManager.GetResourceSet(CultureInfo.CurrentCulture, createIfNotExists: true, tryParents: true) is ResourceSet resourceSet)
				{
					// GET THE RESOURCE OBJECT
					if (resourceSet.GetObject(resourceKey) is object resource)
					{
						// GET THE TEXT OF RESOURCE 
						return resource.ToString() ?? string.Empty;
					}
				}
			}

			// RETURN EMPTY
			return string.Empty;
		}
	}
}
