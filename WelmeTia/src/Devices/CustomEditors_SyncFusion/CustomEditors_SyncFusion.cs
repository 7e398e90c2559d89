/*
 * Supplies three Syncfusion PropertyGrid type editors, each of which shows a property as a
 * drop-down list bound two-way to the property's value. Create must run first: it builds the
 * ComboBoxAdv and stores it in a field. Attach does nothing while that field is null, and Detach
 * drops the reference. The calibration and smoothing editors list the friendly name of every enum
 * value. The ETF/ETFX editor instead fills its list in Attach from the file list on the object
 * being edited.
 */
using Syncfusion.Windows.Tools.Controls;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using static WelmeTia.Devices.Types;
using Syncfusion.Windows.PropertyGrid;
using WelmeTia.Data;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Utilities;
using System.Windows.Controls;
using WelmeTia.Data.DataProcess;
using Peak = WelmeTia.Data.DataProcess.Peak;

namespace WelmeTia.Devices.CustomEditors_SyncFusion
{
    public class Obsolete_EnumType_CalibrationType_Editor : ITypeEditor
    {
        private ComboBoxAdv comboBox;

        public void Attach(PropertyViewItem property, PropertyItem info)
        {
            var propertyValue = info.Value;
            // Init a Reference
            CalibrationType FindThis_Type = CalibrationType.Calibration_Factor;

            // Nothing is bound for a read-only property, for a null value, or before Create has
            // run.
            if (info.CanWrite && comboBox is not null && propertyValue is not null)
            {
                // The selected index is the integer value of the enum found from the property
                // text, so it matches an item position only while the enum values run 0, 1, 2 and
                // so on in the order Enum.GetValues returns them. Setting SelectedIndex after the
                // binding writes that item's text back to Value through the two-way binding.
                int index = (int)Types.FindCalibrationTypeByFriendlyName(FindThis_Type, propertyValue.ToString());

                //binding
                Binding bind = new Binding("Value")
                {
                    Mode = BindingMode.TwoWay,
                    Source = info,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true
                };

                // Bind its SelectedValue to the property value
                BindingOperations.SetBinding(comboBox, Selector.SelectedValueProperty, bind);

                //indexchosen
                comboBox.SelectedIndex = index;
            }

        }

        public object Create(PropertyInfo PropertyInfo)
        {
            // Init a ComboBox
            comboBox = new ComboBoxAdv();
            // With a null PropertyInfo, the list stays empty.
            if (PropertyInfo is not null)
            {
                // The items are friendly-name strings, so the bound SelectedValue, and therefore
                // Value, receives text rather than the enum.
                foreach (var currentcalibrationType in Enum.GetValues<CalibrationType>())
                {
                    comboBox.Items.Add(Types.GetFriendlyName_CalibrationType(currentcalibrationType));
                }
            }

            return comboBox;
        }

        public void Detach(PropertyViewItem property)
        {
            // Only this editor's reference is released; the binding set in Attach is not cleared
            // here.
            comboBox = null;
        }

        public bool ShouldPropertyGridTryToHandleKeyDown(System.Windows.Input.Key key)
        {
            return false;
        }
    }


    public class Obsolete_EnumType_SmoothingMethod_Editor : ITypeEditor
    {
        private ComboBoxAdv comboBox;

        public void Attach(PropertyViewItem property, PropertyItem info)
        {
            var selectedObj = info.SelectedObject;
            var propertyDescriptor = info.PropertyDescriptor;
            var propertyValue = info.Value;
            var propertyType = info.PropertyType;

            Peak.SmoothingMethod FindThis_Type = Peak.SmoothingMethod.Simple_Moving_Average;

            if (info.CanWrite && comboBox is not null && propertyValue is not null)
            {
                // This follows the same scheme as the calibration editor: the index is the
                // SmoothingMethod integer value found from the property text.
                int index = (int)UtilitiesForDataPoints.FindSmoothingMethodByFriendlyName(FindThis_Type, propertyValue.ToString());

                //binding
                Binding bind = new Binding("Value")
                {
                    Mode = BindingMode.TwoWay,
                    Source = info,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true
                };

                // Bind its SelectedValue to the property value
                BindingOperations.SetBinding(comboBox, Selector.SelectedValueProperty, bind);

                //indexchosen
                comboBox.SelectedIndex = index;
            }
        }

        public object Create(PropertyInfo PropertyInfo)
        {
            // Init a ComboBox
            comboBox = new ComboBoxAdv();
            if (PropertyInfo is not null)
            {
                foreach (var methodType in Enum.GetValues<Peak.SmoothingMethod>())
                {
                    comboBox.Items.Add(UtilitiesForDataPoints.GetFriendlyName_PeakSmoothingMethod(methodType));
                }
            }

            return comboBox;
        }

        public void Detach(PropertyViewItem property)
        {
            comboBox = null;
        }

        public bool ShouldPropertyGridTryToHandleKeyDown(System.Windows.Input.Key key)
        {
            return false;
        }

    }


    public class Obsolete_SampleType_ETF_ETFX_Editor : ITypeEditor
    {
        private ComboBoxAdv comboBox;

        public void Attach(PropertyViewItem property, PropertyItem info)
        {
            var selectedObj = info.SelectedObject;
            var propertyDescriptor = info.PropertyDescriptor;
            var propertyValue = info.Value;
            var propertyType = info.PropertyType;

            if (info.CanWrite && comboBox is not null)
            {
                // This works only when the edited object is a SampleType_ETF_ETFX_Settings. For
                // any other object, nothing is added or bound.
                var inputSettings = selectedObj as SampleType_ETF_ETFX_Settings;
                if (inputSettings is not null && propertyValue is not null)
                {
                    //   Init a referrence
                    int indexOfLatest = 0;

                    //   Add Item and Get the ETF/ETFX filename with .lst extension
                    var internalList = inputSettings.ETF_ETFX_FileList;
                    // Items are appended here rather than in Create, so if Attach runs again on
                    // the same combo the file names are added a second time. If several entries
                    // equal the current value the last one is selected, and with no match the
                    // first item is selected. For example, ["a.lst", "b.lst"] with the value
                    // "b.lst" selects index 1.
                    int j = 0;
                    if (internalList is not null)
                    {
                        foreach (var fileName in internalList)
                        {
                            comboBox.Items.Add(fileName);
                            if (fileName.Equals(propertyValue))
                            {
                                indexOfLatest = j;
                            }
                            j++;
                        }
                    }


                    //   Binding
                    Binding bind = new Binding("Value")
                    {
                        Mode = BindingMode.TwoWay,
                        Source = info,
                        ValidatesOnExceptions = true,
                        ValidatesOnDataErrors = true
                    };
                    // Bind its SelectedValue to the property value
                    BindingOperations.SetBinding(comboBox, Selector.SelectedValueProperty, bind);

                    //   Choose the index of the latest updated file
                    comboBox.SelectedIndex = indexOfLatest;
                }
            }
        }

        /// <summary>
        /// The combo is returned empty because its items depend on the edited object, and Attach
        /// fills them in.
        /// </summary>
        public object Create(PropertyInfo PropertyInfo)
        {
            // Init a ComboBox
            comboBox = new ComboBoxAdv();

            return comboBox;
        }

        public void Detach(PropertyViewItem property)
        {
            comboBox = null;
        }

        public bool ShouldPropertyGridTryToHandleKeyDown(System.Windows.Input.Key key)
        {
            return false;
        }
    }
}
