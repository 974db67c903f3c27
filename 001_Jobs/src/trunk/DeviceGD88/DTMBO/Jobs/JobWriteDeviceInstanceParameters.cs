/*
 * Writes a batch of device parameter values, one request after another, and gathers a per-item
 * result list that completes the job's asynchronous result. Execute resolves each request id
 * through the export map to a variable definition and converts the request's variant into a typed
 * value with GetDataValue. It then issues a single-item device write and blocks until that write's
 * wait handle is signalled. The write callback appends a good or error entry to a shared response
 * list; enumeration results are rebuilt by GetEnumeratorVariable. The job is completed once the
 * response count reaches the request count, or after the loop if that never happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uDPI.Core;
using uDPI.Device;
using uDPI.Log;
using uDTM.DataTypes;
using uDPI.DataTypes;
using uDPI.DataTypes.DataValues;
using uDTM.Common.JobManager;
using uDPI;
using uDTM.Common;
using uDTM.Hart;
using uDTM.Core;
using uDPI.Common;
using uDTM.DataTypes.ErrorMgmt;
using uDPI.Exception;

namespace DeviceGD88Series.DTMBO.Jobs
{
    /// <summary>
    /// Job that pushes DtmItem write requests to a server device and reports one DtmItem per
    /// handled request.
    /// </summary>
    internal class JobWriteDeviceInstanceParameters : Job
    {
        #region Members
        IServerDevice _Device = null;

        ILogger _Log = null;

        DtmItemList _DtmItemList = null;

        /// <summary>
        /// Maps incoming item ids to device variable names; an id missing from the map leads to a
        /// null variable name for the definition lookup.
        /// </summary>
        Dictionary<string, string> _ExportItemMap = null;
        /// <summary>
        /// Only compared against Normal when the operation context is built: Normal maps to the
        /// device's Normal mode and every other value maps to Inquiry.
        /// </summary>
        uDTM.DataTypes.OperationMode _OperationMode;

        #endregion //Members

        #region Constructors

        /// <summary>
        /// Stores the collaborators as given; the base Job takes only the job manager here.
        /// </summary>
        public JobWriteDeviceInstanceParameters(IJobManager jobManager, Dictionary<string, string> exportItemMap, IServerDevice serverDevice, ILogger logger, DtmItemList writeRequests)
            : base(jobManager)
        {
            _Device = serverDevice;
            _Log = logger;
            _DtmItemList = writeRequests;
            _ExportItemMap = exportItemMap;
        }

        /// <summary>
        /// Same as the other constructor, but also passes a caller-chosen job id to the base Job.
        /// </summary>
        public JobWriteDeviceInstanceParameters(Guid jobId, IJobManager jobManager, Dictionary<string, string> exportItemMap, IServerDevice serverDevice, ILogger logger, DtmItemList writeRequests)
            : base(jobId, jobManager)
        {
            this._Device = serverDevice;
            this._Log = logger;
            this._DtmItemList = writeRequests;
            this._ExportItemMap = exportItemMap;
        }
        #endregion // Constructors

        #region Job Overrides

        /// <summary>
        /// Execute the job.
        /// </summary>
        protected override void Execute()
        {
            // Shared by this loop and every write callback; its count is what decides when the job
            // is completed.
            DtmItemList returnDetailResponse = new DtmItemList();
            returnDetailResponse.DtmItem = new List<DtmItem>();

            // Requests are handled strictly in order, because each write is waited on before the
            // next request starts.
            foreach (var item in _DtmItemList.DtmItem)
            {
                // Null requests get no response entry, so with any null entry the count check
                // inside the callback can never match and completion falls to the end of the loop.
                if (item == null)
                {
                    continue;
                }

                string id = item.Id;
                // Formatting and re-parsing drops the fractional seconds, so every entry for this
                // request carries a timestamp truncated to whole seconds.
                DateTime timeStamp = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));

                string variableName = null;
                // TryGetValue leaves variableName null when the id is not in the map.
                _ExportItemMap.TryGetValue(id, out variableName);

                // Get the variable definition from the FDADevice.
                VariableDefinition variableDefinition = _Device.FDADeviceConfiguration.GetVariableDefinition(variableName);

                // An unresolved variable is reported as Bad with ITEM_NOT_FOUND and is not
                // written; the callback never runs for it, so the count check there does not see
                // this entry until a later write completes.
                if (variableDefinition == null)
                {
                    returnDetailResponse.DtmItem.Add(
                        DtmItem.GetDtmItem(id,
                        new TimeData() { Time = timeStamp },
                        QualityBitsEnum.Bad,
                        LimitBitsEnum.None,
                        "Item not found",
                        ItemErrorDescriptionEnum.ITEM_NOT_FOUND,
                        null)
                        );

                    continue;
                }

                // May be null when the text cannot be parsed for the variable's declared type; the
                // write still goes ahead with that null.
                DataValue dataValue = GetDataValue(variableDefinition, item.Variant);

                var writeSpecifier = new DpiList<WriteSpecifier>();
                writeSpecifier.Add(new WriteSpecifier(variableDefinition.Name, dataValue));

                // Writes run at admin priority, with the mode taken from _OperationMode.
                OperationContext oc = new OperationContext()
                {
                    Priority = Priorities.Admin,
                    OperationMode = _OperationMode == uDTM.DataTypes.OperationMode.Normal ? uDPI.Common.OperationMode.Normal : uDPI.Common.OperationMode.Inquiry
                };

                // The callback captures this iteration's id, item, dataValue, variableDefinition
                // and timeStamp, and adds exactly one entry per call.
                IAsyncResult result = _Device.Write(oc, writeSpecifier, delegate(DpiList<WriteResult> itemResult)
                {
                    // Only the first bad result is reported; since one specifier is sent, that is
                    // the status of this single write.
                    WriteResult badStatus = itemResult.Find(delegate(WriteResult W) { return W.IsStatusBad(); });
                    if (badStatus != null)
                    {
                        // The null-conditional leaves the message text empty when the device gives
                        // no diagnostic info.
                        string errorMsg = string.Format("Device return statusCode {0}, Message {1}", badStatus.StatusCode, badStatus.DiagnosticInfo?.ErrorText.Text);
                        returnDetailResponse.DtmItem.Add(
                                        DtmItem.GetDtmItem(id,
                                        new TimeData() { Time = timeStamp },
                                        QualityBitsEnum.ValueNotValidAndGeneralCommunicationError,
                                        LimitBitsEnum.None,
                                        errorMsg,
                                        ItemErrorDescriptionEnum.ITEM_NOT_FOUND,
                                        null)
                                        );

                        // Example: with 3 requests, the third successful or failed write brings
                        // the count to 3 and completes the job from inside the callback.
                        if (returnDetailResponse.DtmItem.Count == _DtmItemList.DtmItem.Count)
                        {
                            (_AsyncResult as AsyncOperation<Object>).Complete(returnDetailResponse);
                        }

                        return;
                    }

                    // The echoed value is the converted value that was written, not one read back
                    // from the device.
                    object valueToSet = dataValue == null ? null : dataValue.Value;
                    FdtDataType dataType = item.Variant.DataType;

                    // For enumeration types the raw value is replaced by an EnumeratorVariable
                    // that lists every entry and marks the one that matches the written value.
                    if (dataType == FdtDataType.Enumeraion || dataType == FdtDataType.ENUMERATOR)
                    {
                        valueToSet = GetEnumeratorVariable(variableDefinition.Name, dataValue.Value);
                    }

                    // The variant keeps the data type of the incoming request.
                    Variant var = Variant.GetVariant(dataType, valueToSet);
                    returnDetailResponse.DtmItem.Add(
                        DtmItem.GetDtmItem(id,
                        new TimeData() { Time = timeStamp },
                        QualityBitsEnum.ValidAndOK,
                        LimitBitsEnum.None,
                        string.Empty,
                        ItemErrorDescriptionEnum.GOOD_NO_ERROR,
                        var)
                        );

                    // Same completion rule as on the error path, so whichever callback adds the
                    // last expected entry completes the job.
                    if (returnDetailResponse.DtmItem.Count == _DtmItemList.DtmItem.Count)
                    {
                        (_AsyncResult as AsyncOperation<Object>).Complete(returnDetailResponse);
                    }
                }, null, null);

                // Blocking here keeps writes sequential; when Write returns null, the loop moves
                // on without waiting.
                if (result != null) { result.AsyncWaitHandle.WaitOne(); }
            }//forloop

            // Catches the cases where the callback count never reached the request count, such as
            // skipped null requests or unresolved items; the IsCompleted check avoids completing
            // twice.
            if (!_AsyncResult.IsCompleted)
            {
                (_AsyncResult as AsyncOperation<Object>).Complete(returnDetailResponse);
            }
        }


        /// <summary>
        /// Returns the data value for the variable definition.
        /// </summary>
        /// <param name="variant"></param>
        /// <returns></returns>
        private DataValue GetDataValue(VariableDefinition variableDefinition, Variant variant)
        {
            // Null input gives a null DataValue rather than a DataValue wrapping null.
            if (variableDefinition == null || variant == null)
            {
                return null;
            }

            object valueToSet = null;

            // The switch is on the definition's type name, not on the variant's own data type, so
            // the device's declared type decides how the text is parsed.
            switch (variableDefinition.DataType)
            {
                case "Bool":
                    {
                        // Numeric and boolean values arrive as text in NumberData.Number; missing
                        // or empty text leaves valueToSet null, which is still wrapped below.
                        if (variant.NumberData != null && !string.IsNullOrEmpty(variant.NumberData.Number))
                        {
                            bool result = false;
                            // bool.TryParse accepts only "True" or "False" in any case, so "1"
                            // fails here and the method returns null.
                            if (!bool.TryParse(variant.NumberData.Number, out result))
                            {
                                _Log.Error("JobWriteDeviceInstanceParameters::GetDataValue:Failed to parse the value into bool type, return null", LogType.CONSOLE_AND_LOGFILE);
                                return null;
                            }

                            valueToSet = result;
                        }
                    }
                    break;
                case "Byte":
                    {
                        if (variant.NumberData != null && !string.IsNullOrEmpty(variant.NumberData.Number))
                        {
                            byte result = 0;
                            if (!byte.TryParse(variant.NumberData.Number, out result))
                            {
                                _Log.Error("JobWriteDeviceInstanceParameters::GetDataValue:Failed to parse the value into byte type, return null", LogType.CONSOLE_AND_LOGFILE);
                                return null;
                            }

                            valueToSet = result;
                        }
                    }
                    break;
                // Example: "42" parses to 42, while "4.2" or "abc" fails and the method returns
                // null.
                case "Int32":
                    {
                        if (variant.NumberData != null && !string.IsNullOrEmpty(variant.NumberData.Number))
                        {
                            int result = 0;
                            if (!int.TryParse(variant.NumberData.Number, out result))
                            {
                                _Log.Error("JobWriteDeviceInstanceParameters::GetDataValue:Failed to parse the value into Int type, return null", LogType.CONSOLE_AND_LOGFILE);
                                return null;
                            }

                            valueToSet = result;
                        }
                    }
                    break;
                // Both widths are parsed as uint, so a UInt16 value above 65535 still parses here.
                case "UInt16":
                case "UInt32":
                    {
                        if (variant.NumberData != null && !string.IsNullOrEmpty(variant.NumberData.Number))
                        {
                            uint result = 0;
                            if (!uint.TryParse(variant.NumberData.Number, out result))
                            {
                                _Log.Error("JobWriteDeviceInstanceParameters::GetDataValue:Failed to parse the value into uInt type, return null", LogType.CONSOLE_AND_LOGFILE);
                                return null;
                            }

                            valueToSet = result;
                        }
                    }
                    break;
                case "String":
                case "Packed":
                    {
                        // String and Packed values are taken verbatim from StringData; an empty
                        // string is treated as no value.
                        if (variant.StringData != null && !string.IsNullOrEmpty(variant.StringData.String))
                        {
                            valueToSet = variant.StringData.String;
                        }
                    }
                    break;
                case "Float":
                    {
                        if (variant.NumberData != null && !string.IsNullOrEmpty(variant.NumberData.Number))
                        {
                            float result = 0;
                            // Parsing without a format provider uses the current culture, so the
                            // decimal separator expected depends on the machine's settings; the
                            // same holds for Double.
                            if (!float.TryParse(variant.NumberData.Number, out result))
                            {
                                _Log.Error("JobWriteDeviceInstanceParameters::GetDataValue:Failed to parse the value into Float type, return null", LogType.CONSOLE_AND_LOGFILE);
                                return null;
                            }

                            valueToSet = result;
                        }
                    }
                    break;
                case "Double":
                    {
                        if (variant.NumberData != null && !string.IsNullOrEmpty(variant.NumberData.Number))
                        {
                            double result = 0;
                            if (!double.TryParse(variant.NumberData.Number, out result))
                            {
                                _Log.Error("JobWriteDeviceInstanceParameters::GetDataValue:Failed to parse the value into Double type, return null", LogType.CONSOLE_AND_LOGFILE);
                                return null;
                            }

                            valueToSet = result;
                        }
                    }
                    break;
                case "Time":
                case "Date":
                    {
                        // Time and Date both take the TimeData timestamp as is.
                        if (variant.TimeData != null)
                        {
                            valueToSet = variant.TimeData.Time;
                        }
                    }
                    break;
                // Unlisted type names give a null value, still wrapped with the type mapped from
                // the name.
                default:
                    valueToSet = null;
                    break;
            }

            // The type name is mapped to the DPI data type, and the parsed value, possibly null,
            // is wrapped with it.
            return DataValue.GetDataValue(uDPI.Util.DPIUtility.GetDataType(variableDefinition.DataType), valueToSet);

        }

        /// <summary>
        /// Builds the enumeration view of a written value; any lookup failure is logged and an
        /// empty EnumeratorVariable is returned instead of null.
        /// </summary>
        private object GetEnumeratorVariable(string name, object value)
        {
            EnumeratorVariable enumeratorVariable = new EnumeratorVariable();
            if (string.IsNullOrEmpty(name))
            {
                _Log.Error("JobGetParameter::GetEnumeratorVariable:Failed to create the EnumeratorVariable, argument name is empty", LogType.CONSOLE_AND_LOGFILE);
                return enumeratorVariable;
            }

            if (_Device == null || _Device.FDADeviceConfiguration == null)
            {
                _Log.Error("JobGetParameter::GetEnumeratorVariable:Failed to create the EnumeratorVariable, FDA Configuration is null", LogType.CONSOLE_AND_LOGFILE);
                return enumeratorVariable;
            }

            // The variable must resolve to an EnumVariableDefinition that names an enumeration; a
            // plain definition yields null from the as-cast.
            EnumVariableDefinition varDef = _Device.FDADeviceConfiguration.GetVariableDefinition(name) as EnumVariableDefinition;
            if (varDef == null || varDef.Enum == null)
            {
                _Log.Error(string.Format("JobGetParameter::GetEnumeratorVariable:Failed to create the EnumeratorVariable, unable to get variable definition (or) Enumeration for the variable {0}", name), LogType.CONSOLE_AND_LOGFILE);
                return enumeratorVariable;
            }

            EnumerationDefinition enumDefinition = _Device.FDADeviceConfiguration.GetEnumeration(varDef.Enum);
            if (enumDefinition == null)
            {
                _Log.Error(string.Format("JobGetParameter::GetEnumeratorVariable:Failed to create the EnumeratorVariable, unable to get Enumeration Definition for the variable {0}", name), LogType.CONSOLE_AND_LOGFILE);
                return enumeratorVariable;
            }

            enumeratorVariable.Variable = new FdtVariable();
            enumeratorVariable.EnumeratorEntries = new EnumeratorEntries();
            enumeratorVariable.EnumeratorEntries.EnumeratorEntry = new List<EnumeratorEntry>();

            // Each child of the enumeration is cast to EnumItemDefinition, so the enumeration's
            // children are expected to be of that type.
            foreach (IConfigurationElement enumItem in enumDefinition.Children)
            {
                EnumItemDefinition childEnumItem = (EnumItemDefinition)enumItem;

                // Each entry takes the enumeration's name, not the item's, and its index is the
                // item's Value string converted to uint.
                EnumeratorEntry entry = new EnumeratorEntry()
                    {
                        Name = enumDefinition.Name,
                        Index = Convert.ToUInt32(childEnumItem.Value)
                    };

                // Matching is by string: for items with values "0", "1", "2" and a written value
                // of 1, the entry with index 1 is selected. With no match, the variable's entry
                // stays unset, yet all items are still listed.
                if (childEnumItem.Value.Equals(value.ToString()))
                {
                    enumeratorVariable.Variable.EnumeratorEntry = entry;
                }

                enumeratorVariable.EnumeratorEntries.EnumeratorEntry.Add(entry);
            }

            return enumeratorVariable;
        }

        #endregion //Job Overrides
    }
}
