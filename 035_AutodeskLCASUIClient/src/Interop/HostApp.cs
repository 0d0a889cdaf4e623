/*
 * Acts as the COM-visible bridge between the embedded web page and the Revit document behind it.
 * Data calls return JSON strings that wrap an ApiResponse, carrying either Data or an Error
 * message. Saving runs on the browser control's dispatcher inside one Revit transaction, which is
 * rolled back if any step fails. Other members pass through UI state, extensible-storage fields,
 * the access token, language, theme, dialog control, help links and analytics.
 */
using Autodesk.LCasUI.Analytics;
using Autodesk.LCASUIClient.Interop.Helpers;
using Autodesk.LCASUIClient.Resources;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Threading;


namespace Autodesk.LCASUIClient.Interop
{
	/// <summary>
	/// Because no class interface is generated, COM callers reach these members through the
	/// implemented IHostApp interface.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public sealed class HostApp(Autodesk.Revit.DB.Document _revitDoc, WebBrowserControl _webBrowserControl, LCASInputDataPage _inputPage, UiStateService _uiStateService) : IHostApp
	{
		/// <summary>
		/// Explicit fields shadow the primary-constructor parameters of the same names and are
		/// initialised from them. This service round-trips an opaque UI state string through
		/// saveLcasModalState and getLcasModalState.
		/// </summary>
		private UiStateService _uiStateService = _uiStateService;



		private readonly Autodesk.Revit.DB.Document _revitDoc = _revitDoc;
		private readonly WebBrowserControl _webBrowserControl = _webBrowserControl;
		private LCASInputDataPage _inputPage = _inputPage;

		/// <summary>
		/// ReadfromStorage must run before the GetStorageField calls, because those read values the
		/// helper loaded from _revitDoc. On any exception the message is returned in an error
		/// response whose Data is left unset.
		/// </summary>
		public string getFromExtensibleStorage()
		{
			string returnStr;

			try
			{
				ExtensibleStorageHelper.ReadfromStorage(_revitDoc); // read the data from extensible storage
				var data = new ExtensibleStorageData()
				{
					JobId =  ExtensibleStorageHelper.GetStorageField(StorageFields.JobId),
					CountryName =  ExtensibleStorageHelper.GetStorageField(StorageFields.CountryName),
					StandardName = ExtensibleStorageHelper.GetStorageField(StorageFields.StandardName)

				};
				var output = new ApiResponse<ExtensibleStorageData>() { Status = ApiResponseStatus.Success, Data = data };
				returnStr = JsonConvert.SerializeObject(output);

			}
			catch (Exception ex) 
			{
				var output = new ApiResponse<RevitData>() { Status = ApiResponseStatus.Error, Error = new ErrorWithData() { ErrorMessage = ex.Message } };
				returnStr = JsonConvert.SerializeObject(output);

			}

			return returnStr;

		}
		public void saveLcasModalState(string stateUi) 
		{
			
			_uiStateService.saveUiState(stateUi);
		}

		public string getLcasModalState()
		{
			return(_uiStateService.getUiState());  
		}
		/// <summary>
		/// Gathers all four lists into one payload, so an exception from any helper turns the whole
		/// result into a single error response.
		/// </summary>
		public string getRevitData() 
		{
			try
			{
				var revitData = new RevitData()
				{
					LoadCombinations = getLoadCombinations(),
					LoadCases = getLoadCases(),
					LoadCombinationUsages = getLoadCombinationUsages(),
					LoadNatures = getLoadNatures(),
				};

				var output = new ApiResponse<RevitData>() { Status = ApiResponseStatus.Success, Data = revitData };
				return JsonConvert.SerializeObject(output);
			}
			catch (Exception ex)
			{
				var output = new ApiResponse<RevitData>() { Status  = ApiResponseStatus.Error, Error = new ErrorWithData() { ErrorMessage = ex.Message} };
				return JsonConvert.SerializeObject(output);
			}
		}

		/// <summary>
		/// Each save returns Success, Error and CreatedRecordsIdMap, and the maps from earlier
		/// steps are passed into later saves. This method returns at the first failure without
		/// undoing earlier saves; the caller's transaction rollback does that.
		/// </summary>
		private ApiResponse<bool> saveDataToRevitDoc(RevitSaveData revitSaveData)
		{
			ApiResponse<bool> apiResponse = new ApiResponse<bool>();

			// Save the Load Combination Usages first since we need the ids to save the Load Combinations
			var loadCombinationUsageResponse = LoadCombinationUsageHelper.SaveLoadCombinationUsages(_revitDoc, revitSaveData.LoadCombinationUsages);
			if (!loadCombinationUsageResponse.Success)
			{
				// stop saving and return the error
				apiResponse.Status = ApiResponseStatus.Error;
				apiResponse.Error = new ErrorWithData() { ErrorMessage = loadCombinationUsageResponse.Error.ErrorMessage, MetaData = loadCombinationUsageResponse.Error.MetaData };
				apiResponse.Data = false;
				return apiResponse;
			}

			// Save the Load Natures second since we need the ids to save the Load Cases
			var loadNatureResponse = LoadNatureHelper.SaveLoadNatures(_revitDoc, revitSaveData.LoadNatures);
			if (!loadNatureResponse.Success)
			{
				// stop saving and return the error
				apiResponse.Status = ApiResponseStatus.Error;
				apiResponse.Error = new ErrorWithData() { ErrorMessage = loadNatureResponse.Error.ErrorMessage, MetaData = loadNatureResponse.Error.MetaData };
				apiResponse.Data = false;
				return apiResponse;
			}

			// Save the Load Cases third since we need the ids to save the Load Combinations
			var loadCaseResponse = LoadCaseHelper.SaveLoadCases(_revitDoc, revitSaveData.LoadCases, loadNatureResponse.CreatedRecordsIdMap);
			if (!loadCaseResponse.Success)
			{
				// stop saving and return the error
				apiResponse.Status = ApiResponseStatus.Error;
				apiResponse.Error = new ErrorWithData() { ErrorMessage = loadCaseResponse.Error.ErrorMessage, MetaData = loadCaseResponse.Error.MetaData };
				apiResponse.Data = false;
				return apiResponse;
			}

			// Save the Load Combinations last since we need all of the previously created ids to save the Load Combinations
			var loadCombinationResponse = LoadCombinationHelper.SaveLoadCombinations(_revitDoc, revitSaveData.LoadCombinations, loadCaseResponse.CreatedRecordsIdMap, loadCombinationUsageResponse.CreatedRecordsIdMap);
			if (!loadCombinationResponse.Success)
			{
				// stop saving and return the error
				apiResponse.Status = ApiResponseStatus.Error;
				apiResponse.Error = new ErrorWithData() { ErrorMessage = loadCombinationResponse.Error.ErrorMessage, MetaData = loadCombinationResponse.Error.MetaData };
				apiResponse.Data = false;
				return apiResponse;
			}


			// Delete the Load Combinations first so that we can delete Load Cases without Load Combinations being orphaned
			LoadCombinationHelper.DeleteLoadCombinations(_revitDoc, revitSaveData.LoadCombinations.DeletedLoadCombinations);

			// Delete the Load Cases second
			LoadCaseHelper.DeleteLoadCases(_revitDoc, revitSaveData.LoadCases.DeletedLoadCases);

			// Delete the Load Natures last
			LoadNatureHelper.DeleteLoadNatures(_revitDoc, revitSaveData.LoadNatures.DeletedLoadNatures);

			// Do not delete the Load Combination Usages to prevent errors from broken dependencies

			apiResponse.Status = ApiResponseStatus.Success;
			apiResponse.Data = true;
			return apiResponse;

		}

		/// <summary>
		/// Dispatcher.Invoke is synchronous, so apiResponse, captured by the lambda, is final when
		/// it is serialized below. If both inputs are null, nothing is written but the empty
		/// transaction is still committed and success is reported.
		/// </summary>
		public string saveRevitData(object revitSaveDataIn, object revitStorageDataIn)
		{

			ApiResponse<bool> apiResponse = new ApiResponse<bool>();


			_webBrowserControl.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
			{

				// Every save, delete and storage write below shares this one transaction, so the
				// document changes together or not at all.
				using (var trans = new Transaction(_revitDoc, Dialogs.LoadCombinationsTransactionName))
				{
					trans.Start();
					try
					{

						if (revitSaveDataIn != null)
						{
							// The cast to dynamic makes the DeserializeObject overload be chosen
							// at run time from the argument's actual type: a JSON string binds to
							// the string overload. Any other type throws, and the catch below
							// turns that into an error response.
							RevitSaveData revitSaveData = JsonConvert.DeserializeObject<RevitSaveData>((dynamic)revitSaveDataIn);
							apiResponse = saveDataToRevitDoc(revitSaveData);
							if (apiResponse.Status == ApiResponseStatus.Error)
							{
								// Rolls back anything already saved in this transaction before
								// returning the helper's error unchanged.
								trans.RollBack();
								return;
							}
						}
						if (revitStorageDataIn != null)
						{
							//save the data to the Revit document extensible storage
							ExtensibleStorageData revitStorageData = JsonConvert.DeserializeObject<ExtensibleStorageData>((dynamic)revitStorageDataIn);

							// Setting the fields only stages values in the helper; WriteToStorage
							// then writes them into the document inside the open transaction.
							ExtensibleStorageHelper.SetStorageField(StorageFields.JobId, revitStorageData.JobId);
							ExtensibleStorageHelper.SetStorageField(StorageFields.CountryName, revitStorageData.CountryName);
							ExtensibleStorageHelper.SetStorageField(StorageFields.StandardName, revitStorageData.StandardName);


							ExtensibleStorageHelper.WriteToStorage(_revitDoc);

						}
						trans.Commit();

						apiResponse.Status = ApiResponseStatus.Success;
						apiResponse.Data = true;
						return;
					}
					catch (Exception ex)
					{
						// Also catches failures from the deletions and the storage write, so any
						// exception leaves the document unchanged.
						apiResponse.Status = ApiResponseStatus.Error;
						apiResponse.Error = new ErrorWithData() { ErrorMessage = ex.Message };
						apiResponse.Data = false;
						trans.RollBack();
						return;
					}
				}
			}));

			return JsonConvert.SerializeObject(apiResponse);
		}


		/// <summary>
		/// These getters pass _revitDoc straight to the matching helper; getRevitData combines the
		/// four list getters.
		/// </summary>
		public LoadCombinationData[] getLoadCombinations()
		{
			return LoadCombinationHelper.GetLoadCombinations(_revitDoc);
		}
		public LoadCombinationData getLoadCombination(long id)
		{
			return LoadCombinationHelper.GetLoadCombination(_revitDoc, id);
		}

		public LoadCaseData[] getLoadCases()
		{
			return LoadCaseHelper.GetLoadCases(_revitDoc);
		}

		public LoadCaseData getLoadCase(long id)
		{
			return LoadCaseHelper.GetLoadCase(_revitDoc, id);
		}

		public LoadCombinationUsageData[] getLoadCombinationUsages()
		{
			return LoadCombinationUsageHelper.GetLoadCombinationUsages(_revitDoc);
		}

		public LoadCombinationUsageData getLoadCombinationUsage(long id)
		{
			return LoadCombinationUsageHelper.GetLoadCombinationUsage(_revitDoc, id);
		}

		public LoadNatureData[] getLoadNatures()
		{
			return LoadNatureHelper.GetLoadNatures(_revitDoc);
		}

		public LoadNatureData getLoadNature(long id)
		{
			return LoadNatureHelper.GetLoadNature(_revitDoc, id);
		}


		/// <summary>
		/// Never returns null: the result is an empty string when there is no web services instance
		/// or when the token is null or empty.
		/// </summary>
		public string getAccessToken()
		{
			string retVal = "";

			Autodesk.Revit.AdWebServicesBase instance = Autodesk.Revit.AdWebServicesBase.GetInstance();
			if (instance != null)
			{
				retVal = instance.GetOAuth2AccessToken();
				if ((retVal == null) || (retVal.Length == 0))
				{
					retVal = "";
				}
			}

			return retVal;
		}

		/// <summary>
		/// Maps Revit's UI language to a lowercase locale tag, for example English_GB gives
		/// "en-gb". Any language not listed, including US English, falls to "en".
		/// </summary>
		public string getLanguage()
		{
			string retVal = "";

			LanguageType language = _revitDoc.Application.Language;
			switch (language)
			{
				case LanguageType.Czech:
					retVal = "cs";
					break;
				case LanguageType.French:
					retVal = "fr";
					break;
				case LanguageType.German:
					retVal = "de";
					break;
				case LanguageType.Hungarian:
					retVal = "hu";
					break;
				case LanguageType.Italian:
					retVal = "it";
					break;
				case LanguageType.Japanese:
					retVal = "ja";
					break;
				case LanguageType.Korean:
					retVal = "ko";
					break;
				case LanguageType.Polish:
					retVal = "pl";
					break;
				case LanguageType.Brazilian_Portuguese:
					retVal = "pt-br";
					break;
				case LanguageType.Russian:
					retVal = "ru";
					break;
				case LanguageType.Spanish:
					retVal = "es";
					break;
				case LanguageType.Chinese_Simplified:
					retVal = "zh-hans";
					break;
				case LanguageType.Chinese_Traditional:
					retVal = "zh-hant";
					break;
				case LanguageType.Dutch:
					retVal = "nl";
					break;
				case LanguageType.English_GB:
					retVal = "en-gb";
					break;
				default:
					retVal = "en";
					break;
			}

			return retVal;
		}

		public string getTheme()
		{
			// Returned as the enum member's name.
			var theme = UIThemeManager.CurrentTheme;
			return(theme.ToString());
		}

		/// <summary>
		/// Runs the change on the browser control's dispatcher; because Invoke waits for the
		/// delegate, ret holds its result when returned.
		/// </summary>
		public bool setDialogTitle(string title)
		{
			bool ret = true;

			_webBrowserControl.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
			{
				ret = _SetDialogTitle(title);
			}));

			return ret;
		}

		private bool _SetDialogTitle(string title)
		{
			_inputPage.Title = title;
			return true;
		}

		/// <summary>
		/// Marshals the close onto the dispatcher the same way as setDialogTitle and waits for it
		/// to finish.
		/// </summary>
		public bool closeDialog()
		{
			bool ret = true;

			_webBrowserControl.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
			{
				ret = _CloseDialog();
			}));

			return ret;
		}

		private bool _CloseDialog()
		{
			_inputPage.Close();
			return true;
		}


		public bool LaunchHelp(string contextID)
		{
			bool retVal = true;
			try
			{
				// fall back to the dialog's own help topic when none is given
				if (contextID == "")
				{
					// A null contextID is not equal to "" and is passed through unchanged; any
					// exception from building or launching the topic makes the method return
					// false.
					contextID = "HDialog_StructuralAnalysis_LoadCombinationsDlg";
				}

				ContextualHelp contextualHelpTopic = new ContextualHelp(ContextualHelpType.ContextId, contextID);
				contextualHelpTopic.Launch();
			}
			catch (Exception)
			{
				retVal = false;
			}
			return retVal;
		}

		/// <summary>
		/// Opens the URL through the same contextual-help mechanism and reports any exception as
		/// false.
		/// </summary>
		public bool LaunchUrl(string url)
		{
			bool retVal = true;
			try
			{
				ContextualHelp contextualHelpUrl = new ContextualHelp(ContextualHelpType.Url, url);
				contextualHelpUrl.Launch();
			}
			catch (Exception)
			{
				retVal = false;
			}
			return retVal;
		}

		/// <summary>
		/// Action is always recorded, while Parameters and ParametersEx are added only when
		/// non-empty; for example ("Save", "", "x") yields Action=Save and ParametersEx=x. A null
		/// parameter throws on Length and is reported as false.
		/// </summary>
		public bool outputToCIP(string commandName, string commandParameter, string commandParameterEx)
		{
			try
			{
				Dictionary<string, string> analyticsData = new Dictionary<string, string>();
				analyticsData["Action"] = commandName;
				if (commandParameter.Length > 0)
				{
					analyticsData["Parameters"] = commandParameter;
				}
				if (commandParameterEx.Length > 0)
				{
					analyticsData["ParametersEx"] = commandParameterEx;
				}

				LCasUIADPAnalytics.Instance.CollectADPData("LCasUIAction", analyticsData, false);

				return (true);
			}
			catch (Exception)
			{
			}

			return (false);
		}

		/// <summary>
		/// Delegates to the static check on LCASInputDataPage, so the answer does not depend on
		/// this instance.
		/// </summary>
		public bool IsDoDEnvironment_DisableCloud()
		{
			return LCASInputDataPage.IsDoDEnvironment_DisableCloud();
		}

		/// <summary>
		/// Delegates to the Revit web UI helper.
		/// </summary>
		public bool IsFedRamp()
		{
			return Autodesk.Revit.WebUI.RevitWebUIWebBrowserControlHelper.IsFedRamp();
		}
	}
}
