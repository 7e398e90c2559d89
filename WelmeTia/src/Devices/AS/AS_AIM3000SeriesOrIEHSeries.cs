/*
 * Builds the text commands for AIM 3000 and IEH series autosamplers and interprets the replies
 * they send back. Needle heights come from a customized pair of values for each model, picked by
 * the type of the first sample rack. SetNeedleDownHeight range-checks these values and stores
 * them, and the move-down command reads them when it is built. Move-to-sample requests are
 * redirected between the wash station, the standard racks and the sample racks, and sample racks
 * also receive the four adjustable 4x6 corner points. Replies are decoded as ASCII, cut to their
 * last OK or ERR mark, and turned into success, collision or error events.
 */
using System.Globalization;
using System.Security.Principal;
using System.Text;
using WelmeTia.Data;
using WelmeTia.Data.DataProcess;
using WelmeTia.Utilities;
using static WelmeTia.Devices.Types;

namespace WelmeTia.Devices.AS
{
    /// <summary>
    /// Every command built here is a string command ending in CommandSuffix, and IsAIM_AutoSampler
    /// decides which height table and which range limits apply.
    /// </summary>
    public class AS_AIM3000SeriesOrIEHSeries : AutoSampler
    {
   

        #region Const Variants
        //   On AIM CTC, we typically check 8 racks, each rack occupies about 3D * 8D (D =  22.86mm = 0.90 Inch)  
        //   Start needle height ~ Regular rack height (3X7 or 3X8) + Max thickness (5mm)
        public const int AIM_AS_DefaultNeedleDown_Z_For_3X7_3X8_RegularRacks = 150;

        /// <summary>
        /// Irregular Height = 137mm, Max thickness = 5.0 mm, i.e., needlex = 137.0 + 5 = 142 mm.
        /// </summary>
        public const int AIM_AS_DefaultNeedleDown_Z_For_3X5_4X6_IrregularRack = 142;


        /// <summary>
        /// These are the values SetNeedleDownHeight falls back to when an IEH height is out of
        /// range, and the starting values of the IEH customized heights.
        /// </summary>
        public const int IEH_AS_DefaultNeedleDown_Z_For_3X8_RegularRacks = 142;
        public const int IEH_AS_DefaultNeedleDown_Z_For_4X6_RegularRacks = 134;

        /// <summary>
        /// Normal Needle Up Positions
        /// </summary>

        public const int AIM_AS_DefaultNeedleUp_Z = 0;
        /// <summary>
        /// Both up positions are 0, so NeedleUp_Z gives 0 on either model and the move-up command
        /// is move_z(0) plus the suffix.
        /// </summary>
        public const int IEH_AS_DefaultNeedleUp_Z = 0;

        /// <summary>
        /// SetNeedleDownHeight uses these as upper limits and MaxNeedleUp as the lower limit.
        /// Accepted AIM heights therefore run from 0 to 155 and IEH heights from 0 to 150,
        /// inclusive.
        /// </summary>
        public const int MaxAIM_AS_NeedleDown = 155;
        public const int MaxNeedleUp = 0;
        public const int MaxIEH_AS_NeedleDown = 150;


        //      4X6 rack A1 XY positions for the IEH2280/IEH2880A                              
        // A1    (22.41, 10.98)                                                                
        //                  *                                                                   
        //                          *                                                           
        //                                                                                      
        //                                      *                                               
        //                          A11(191.35, 106.445)                                        
        //                                                                                      
        //                                                                                      
        //                                                  *                                   
        // A4                                                      (18.44, 213.42)-- * A24      
        //
        //
        public const double Default_X_Position_AIM_4X6_A1 = 22.41;        //illustration above
        public const double Default_Y_Position_AIM_4X6_A1 = 10.98;

        //      4X6 rack A4 XY positions for the IEH2280/IEH2880                               
        // A1                                                                                   
        //                                                                                      
        //                                                                                      
        //                                                                                      
        //                          A11(191.35, 106.445)                                        
        //                                                                                      
        //                                                                                      
        //                                                                                      
        // A4    (18.44, 213.42)-- *                                                            
        //
        //
        public const double Default_X_Position_AIM_4X6_A4 = 18.44;        //illustration above
        public const double Default_Y_Position_AIM_4X6_A4 = 213.42;

        //      4X6 rack A21 XY positions for the IEH2280/IEH2880
        //                      (366.25, 12.35)                                                 
        //                                  A21 *                                               
        //                                                  * A24                               
        //                                                                                      
        //                          A11(191.35, 106.445)                                        
        //                                                                                      
        //                                                            *                         
        //                                                             A4                       
        //                                                                                      
        //                   (18.44, 213.42)                                                    
        //
        //
        public const double Default_X_Position_AIM_4X6_A21 = 366.25;        //illustration above
        public const double Default_Y_Position_AIM_4X6_A21 = 12.35;

        //      4X6 rack A24 XY positions for the IEH2280/IEH2880
        //                      (366.25, 12.35)                                                 
        //                                  * A21                               
        //                                                  A24                               
        //                                                                                      
        //                          A11(191.35, 106.445)                                        
        //                                                                                      
        //                                                            *A4                         
        //                                                             
        //                                                                                      
        //                   (18.44, 213.42)                                                    
        //
        //
        public const double Default_X_Position_AIM_4X6_A24 = 362.64;        //illustration above
        public const double Default_Y_Position_AIM_4X6_A24 = 214.97;

        /// <summary>
        /// new() on an int gives 0, so WaysOfStandards reads 0 until its setter first runs, even
        /// though the setter never stores less than 1.
        /// </summary>
        private int waysOfStandards = new();

        /// <summary>
        /// ParseResponse searches for these prefixes. OK is looked for first, and ERR only when no
        /// OK appears anywhere in the reply.
        /// </summary>
        protected const string CommOKMark = "OK";
        protected const string CommERRMark = "ERR";

        public int NeedleUp_Z
        {
            get
            {
                return IsAIM_AutoSampler ? AIM_AS_DefaultNeedleUp_Z : IEH_AS_DefaultNeedleUp_Z;
            }
        }
        /// <summary>
        /// Only the first sample rack decides the height, and later racks are ignored. On AIM, an
        /// oversize divider rack or a Syrelor 4x6 oversize rack selects the irregular height (142
        /// by default), and any other type selects the regular one (150 by default). With no racks
        /// or a null first rack, the irregular height is used. On IEH, a Syrelor 4x6 rack or no
        /// usable rack gives the 4X6 height (134 by default), and any other type gives the 3X8
        /// height (142 by default).
        /// </summary>
        public int NeedleDown_Z
        {
            get
            {
                if (IsAIM_AutoSampler)
                {
                    if (SampleRacks is not null && SampleRacks.Count > 0)
                    {
                        var rack = SampleRacks[0];
                        if (rack is not null)
                        {
                            return rack.RackType == Rack.AutoSamplerRackType.OverSize_Rack_Divider || rack.RackType == Rack.AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X
                                ? AIM_AS_CustomizedNeedleDown_Z_For_3X5_4X6_IrregularRacks
                                : AIM_AS_CustomizedNeedleDown_Z_For_3X7_3X8_RegularRacks;
                        }
                    }

                    return AIM_AS_CustomizedNeedleDown_Z_For_3X5_4X6_IrregularRacks;
                }
                else
                {
                    if (SampleRacks is not null && SampleRacks.Count > 0)
                    {
                        var rack = SampleRacks[0];
                        if (rack is not null)
                        {
                            return rack.RackType != Rack.AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X ? IEH_AS_CustomizedNeedleDown_Z_For_3X8_RegularRacks : IEH_AS_CustomizedNeedleDown_Z_For_4X6_RegularRacks;
                        }
                    }

                    return IEH_AS_CustomizedNeedleDown_Z_For_4X6_RegularRacks;
                }
            }
        }

        /// <summary>   
        /// 1,At here, XY_A1PositionOf4X6RackForAIM3300 is initialized with Default_X_Position_AIM_4X6_A1 and Default_Y_Position_AIM_4X6_A1.
        /// 2, This point is also initialized at the beginning of Delegate Function of 
        ///     _member_newly_created_instrument.ChangeUserDefinedSoftwareParameterSetting += ChangeUserDefinedSoftwareParameterSetting;
        ///     for the needed repositoning.
        /// </summary>
        public DataPoint XY_A1PositionOf4X6RackForAIM3300 { get; protected set; } = new DataPoint(Default_X_Position_AIM_4X6_A1, Default_Y_Position_AIM_4X6_A1);
        /// <summary>
        /// Like A1, these start from the corner constants above. All four corners are passed to the
        /// sample rack in GetCommandMoveToSample.
        /// </summary>
        public DataPoint XY_A4PositionOf4X6RackForAIM3300 { get; protected set; } = new DataPoint(Default_X_Position_AIM_4X6_A4, Default_Y_Position_AIM_4X6_A4);
        public DataPoint XY_A21PositionOf4X6RackForAIM3300 { get; protected set; } = new DataPoint(Default_X_Position_AIM_4X6_A21, Default_Y_Position_AIM_4X6_A21);
        public DataPoint XY_A24PositionOf4X6RackForAIM3300 { get; protected set; } = new DataPoint(Default_X_Position_AIM_4X6_A24, Default_Y_Position_AIM_4X6_A24);

        /// <summary>
        /// 1,At here, XY_A1PositionOf4X6RackForAIM3300 is initialized with Default_X_Position_AIM_4X6_A1 and Default_Y_Position_AIM_4X6_A1.
        /// 2, This point is also initialized at the beginning of Delegate Function of _member_newly_created_instrument.ChangeUserDefinedSoftwareParameterSetting += ChangeUserDefinedSoftwareParameterSetting;
        ///     for the needed repositoning.
        /// </summary>
        /// <param name="xPos"></param>
        /// <param name="yPos"></param>
        public void SetXY_A1Position_4X6_RackForAIM3300(double xPos, double yPos)
        {
            // The setter changes X and Y on the existing DataPoint instead of assigning a new one.
            // GetCommandMoveToSample passes these same objects on, so the next move uses the
            // updated corner.
            XY_A1PositionOf4X6RackForAIM3300.X = xPos;
            XY_A1PositionOf4X6RackForAIM3300.Y = yPos;
        }
        public void SetXY_A4Position_4X6_RackForAIM3300(double xPos, double yPos)
        {
            XY_A4PositionOf4X6RackForAIM3300.X = xPos;
            XY_A4PositionOf4X6RackForAIM3300.Y = yPos;
        }
        public void SetXY_A21Position_4X6_RackForAIM3300(double xPos, double yPos)
        {
            XY_A21PositionOf4X6RackForAIM3300.X = xPos;
            XY_A21PositionOf4X6RackForAIM3300.Y = yPos;
        }
        public void SetXY_A24Position_4X6_RackForAIM3300(double xPos, double yPos)
        {
            XY_A24PositionOf4X6RackForAIM3300.X = xPos;
            XY_A24PositionOf4X6RackForAIM3300.Y = yPos;
        }


        /// <summary>
        /// Both coordinates are fixed at 0, so GetCommandWashStation always yields move_sample(0,0)
        /// followed by the suffix.
        /// </summary>
        private static int WashStationX
        {
            get
            {
                return 0;
            }
        }

        private static int WashStationY
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// The four customized heights start at their defaults and change only through
        /// SetNeedleDownHeight, which range-checks them first. NeedleDown_Z reads whichever one
        /// applies.
        /// </summary>
        public int AIM_AS_CustomizedNeedleDown_Z_For_3X7_3X8_RegularRacks { get; private set; } = AIM_AS_DefaultNeedleDown_Z_For_3X7_3X8_RegularRacks;

        public int AIM_AS_CustomizedNeedleDown_Z_For_3X5_4X6_IrregularRacks { get; private set; } = AIM_AS_DefaultNeedleDown_Z_For_3X5_4X6_IrregularRack;

        public int IEH_AS_CustomizedNeedleDown_Z_For_3X8_RegularRacks { get; private set; } = IEH_AS_DefaultNeedleDown_Z_For_3X8_RegularRacks;

        public int IEH_AS_CustomizedNeedleDown_Z_For_4X6_RegularRacks { get; private set; } = IEH_AS_DefaultNeedleDown_Z_For_4X6_RegularRacks;

        public int WaysOfStandards
        {
            get { return waysOfStandards; }
            protected set
            {
                // The upper bound is applied first and the lower bound second, so a value of 0 or
                // -3 becomes 1 and a value above the model's maximum becomes that maximum. If the
                // maximum were below 1, the stored value would still be 1.
                if (value > GetMaxWaysOfStandardRack(CurrentAutoSamplerModel))
                {
                    value = GetMaxWaysOfStandardRack(CurrentAutoSamplerModel);
                }
                if (value < 1)
                {
                    value = 1;
                }
                waysOfStandards = value;
            }
        }

        public override NeedlePosition CurrentNeedlePosition { get; protected set; } = new NeedlePosition(0, 0, 0);

        public override string Name
        {
            get
            {
                return "AIM 3000/IEH Series Auto Sampler";
            }
        }

        public override string Description
        {
            get
            {
                return "AIM 3000/IEH Series Auto Sampler";
            }
        }
        #endregion

        /// <summary>
        /// Both constructors only forward the model together with either the rack lists or the mat
        /// to the base class.
        /// </summary>
        public AS_AIM3000SeriesOrIEHSeries(AutoSampler.AutoSamplerModel model, IList<Rack.AutoSamplerRackType> standardsRackSettings, IList<Rack.AutoSamplerRackType> sampleRackSettings)
            : base(model, standardsRackSettings, sampleRackSettings)
        {

        }

        public AS_AIM3000SeriesOrIEHSeries(AutoSampler.AutoSamplerModel model, Mat mat)
            : base(model, mat)
        {
        }

        /// <summary>
        /// Only the pair for the current model is stored: the two built-in heights on AIM, or the
        /// two external heights on IEH. The other two arguments are ignored. A value outside 0 to
        /// the model's maximum falls back to its default instead of being clamped. Example on AIM:
        /// a regular height of 160 exceeds 155 and becomes 150, while an irregular height of 140 is
        /// kept as 140.
        /// </summary>
        public override void SetNeedleDownHeight(int regularHeight_BuiltIn, int irregularHeight_BuiltIn, int regularHeight_3X8_External, int regularHeight_4X6_External)
        {
            if (IsAIM_AutoSampler)
            {
                if (regularHeight_BuiltIn < MaxNeedleUp || regularHeight_BuiltIn > MaxAIM_AS_NeedleDown)
                { regularHeight_BuiltIn = AIM_AS_DefaultNeedleDown_Z_For_3X7_3X8_RegularRacks; }
                if (irregularHeight_BuiltIn < MaxNeedleUp || irregularHeight_BuiltIn > MaxAIM_AS_NeedleDown)
                { irregularHeight_BuiltIn = AIM_AS_DefaultNeedleDown_Z_For_3X5_4X6_IrregularRack; }

                AIM_AS_CustomizedNeedleDown_Z_For_3X7_3X8_RegularRacks = regularHeight_BuiltIn;
                AIM_AS_CustomizedNeedleDown_Z_For_3X5_4X6_IrregularRacks = irregularHeight_BuiltIn;
            }
            else
            {
                if (regularHeight_3X8_External < MaxNeedleUp || regularHeight_3X8_External > MaxIEH_AS_NeedleDown)
                { regularHeight_3X8_External = IEH_AS_DefaultNeedleDown_Z_For_3X8_RegularRacks; }
                if (regularHeight_4X6_External < MaxNeedleUp || regularHeight_4X6_External > MaxIEH_AS_NeedleDown)
                { regularHeight_4X6_External = IEH_AS_DefaultNeedleDown_Z_For_4X6_RegularRacks; }

                IEH_AS_CustomizedNeedleDown_Z_For_3X8_RegularRacks = regularHeight_3X8_External;
                IEH_AS_CustomizedNeedleDown_Z_For_4X6_RegularRacks = regularHeight_4X6_External;
            }



        }

        public override ASCommand GetCommandModelStatus()
        {
            return new ASCommand
            {
                IsStringCommand = true,
                StringCommand = "conf_read(model)" + CommandSuffix
            };
        }

        public override ASCommand GetCommandReset()
        {
            return new ASCommand
            {
                IsStringCommand = true,
                StringCommand = "reset()" + CommandSuffix
            };
        }

        /// <summary>
        /// ParsePositionReadResponse accepts the reply to this query only when the body after OK is
        /// exactly three comma-separated numbers.
        /// </summary>
        public override ASCommand GetCommandCurrentNeedlePosition()
        {
            return new ASCommand
            {
                IsStringCommand = true,
                StringCommand = "position_read()" + CommandSuffix
            };
        }

        public override ASCommand  GetCommandCurrentSysId()
        {
            return new ASCommand
            {
                IsStringCommand = true,
                StringCommand = "conf_read(sys_id)" + CommandSuffix
            };
        }

        /// <summary>
        /// The height is read from NeedleDown_Z when the command is built, so it reflects the first
        /// sample rack and the customized heights at that moment. For example, an AIM with a
        /// regular first rack and default settings gives move_z(150).
        /// </summary>
        public override ASCommand GetCommandMoveDown()
        {
            return new ASCommand
            {
                IsStringCommand = true,
                StringCommand = "move_z(" + NeedleDown_Z + ")" + CommandSuffix
            };
        }

        /// <summary>
        /// Coordinates are rounded to one decimal with the invariant culture, so the decimal point
        /// is always '.' whatever the PC locale. For example, X 22.41 and Y 10.98 give
        /// move_xy(22.4, 11.0).
        /// </summary>
        public override ASCommand GetCommandMoveToXYPosition(NeedlePosition position)
        {
            return new ASCommand
            {
                IsStringCommand = true,
                StringCommand = "move_xy(" + position.X.ToString("0.0", CultureInfo.InvariantCulture) + ", "
                    + position.Y.ToString("0.0", CultureInfo.InvariantCulture) + ")" + CommandSuffix
            };
        }

        /// <summary>
        /// Rack indices count the standard racks first and the sample racks after them, so the
        /// final lookup subtracts StandardRacks.Count. With one standard rack, rack index 1
        /// addresses SampleRacks[0]. An out-of-range rack index, an empty sample-rack list or a
        /// null target rack yields an empty ASCommand.
        /// </summary>
        public override ASCommand GetCommandMoveToSample(SamplePosition position)
        {
            // The upper check uses >, so a rack index equal to MaxNumberOfSampleRack still passes.
            if (position.RackIndex < 0 || position.RackIndex > MaxNumberOfSampleRack || SampleRacks is null || SampleRacks.Count == 0)
            {
                return new ASCommand();
            }

            // When rackIndex == 0 and sampleIndex == 0
            // 2023_07_12, user wants to move to 4X6 rack A1 position if it is 4x6 only rack
            if (position.RackIndex == 0 && position.SampleIndex == 0)
            {
                // Rack 0, sample 0 means the wash station, unless the first sample rack is a
                // Syrelor 4x6 oversize rack. In that case the request becomes rack 1, sample 1 and
                // continues on to the sample-rack lookup below.
                var checkRack = SampleRacks[0];
                if (checkRack.RackType == Rack.AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X)
                {
                    position.RackIndex = 1;
                    position.SampleIndex = 1;
                }
                else
                {
                    // Wash station moves get no rack geometry, so all five position arguments are
                    // null.
                    return WashStationRack.GetCommandMoveToSample(position, CurrentAutoSamplerModel, null, null, null, null, null) ?? new ASCommand();
                }
            }

            if (position.RackIndex < StandardRacks.Count)
            {
                // When rackIndex is a standard rack, sampleIndex > 0
                // 2023_07_12, user wants to move to 4X6 rack A1 position if it is 4x6 only rack
                if (position.SampleIndex > 0)
                {
                    // On an IEH, or when the first sample rack is a Syrelor 4x6 rack, the request
                    // is rewritten and falls through to the sample-rack lookup. Otherwise the
                    // standard rack builds the command itself, without the wash station or the
                    // corner points.
                    var checkRack = SampleRacks[0];
                    if (IsIEH_AutoSampler || checkRack.RackType == Rack.AutoSamplerRackType.Syrelor_4_By_6_OverSize_3X)
                    {
                        // For IEH Manual Mode, if the rack at 2nd position (position.RackIndex == 1) is not 4x6 rack, player will collide. 
                        // As requested on 2023_09_13, if player does not know which rack is 4x6, please DO NOT MOVE ARM IN MANUAL MODE!!!
                        // In this way, position.RackIndex = 1; position.SampleIndex = 1; will cause unknown issues!!!!
                        position.RackIndex = 1;
                        position.SampleIndex = 1;
                    }
                    else
                    {
                        return StandardRacks[position.RackIndex]?.GetCommandMoveToSample(position, CurrentAutoSamplerModel, null, null, null, null, null) ?? new ASCommand();
                    }
                }
            }

            // An oversized first sample rack forces rack index 1 for every request that gets this
            // far, whatever index was asked for.
            if (SampleRacks[0].IsOversizedRack)
            {
                position.RackIndex = 1;
            }

            // Only sample racks receive the wash station position and the four adjustable 4x6
            // corner points.
            return SampleRacks[position.RackIndex - StandardRacks.Count]?.GetCommandMoveToSample(position, CurrentAutoSamplerModel, WashStationPosition,
                XY_A1PositionOf4X6RackForAIM3300, XY_A4PositionOf4X6RackForAIM3300,
                XY_A21PositionOf4X6RackForAIM3300, XY_A24PositionOf4X6RackForAIM3300) ?? new ASCommand();
        }

        public override ASCommand GetCommandMoveUp()
        {
            return new ASCommand
            {
                IsStringCommand = true,
                StringCommand = "move_z(" + NeedleUp_Z + ")" + CommandSuffix
            };
        }

        public override ASCommand GetCommandWashStation()
        {
            return new ASCommand
            {
                IsStringCommand = true,
                StringCommand = "move_sample(" + WashStationX + "," + WashStationY + ")" + CommandSuffix
            };
        }

        /// <summary>
        /// The mat type is sent as its numeric enum value, not its name. With no argument, the
        /// FlatPackSampleMat value is used.
        /// </summary>
        public override ASCommand GetCommandSetMat(Mat.AutoSamplerMatType matType = Mat.AutoSamplerMatType.FlatPackSampleMat)
        {
            return new ASCommand
            {
                IsStringCommand = true,
                StringCommand = "set_mat(" + (int)matType + ")" + CommandSuffix
            };
        }

        /// <summary>
        /// For example, rackIndex 2 and waysOfRack 4 give set_rack(2, 4) plus the suffix.
        /// </summary>
        public override ASCommand GetCommandSetRack(int rackIndex, int waysOfRack)
        {
            return new ASCommand
            {
                IsStringCommand = true,
                StringCommand = "set_rack(" + rackIndex + ", " + waysOfRack + ")" + CommandSuffix
            };
        }

        #region Parse Response       
        /// <summary>
        /// A null array returns false with isError true and errorNumber 0, but unlike the string
        /// overload it raises no event. Any other array is decoded as ASCII, where bytes above 127
        /// become '?', and handed to the string overload.
        /// </summary>
        public override bool ParseResponse(byte[] response, out string responseBody, out bool isError, out int errorNumber, out string errorInformation)
        {
            // returns a new line-terminated OK or ERR(number)

            // init. octs
            responseBody = "";
            isError = true;
            errorNumber = 0;
            errorInformation = "";

            if (response is not null)
            {
                string originalResponse = Encoding.ASCII.GetString(response);
                return ParseResponse(originalResponse, out responseBody, out isError, out errorNumber, out errorInformation);
            }

            return !isError;
        }
         
        public override bool ParseResponse(string originalResponse, out string responseBody, out bool isError, out int errorNumber, out string errorInformation)
        {
            // init. octs
            responseBody = "";
            // The method starts out as a failure with error 0. If nothing below recognises the
            // reply, the code-106 block near the end turns this into a reported error.
            isError = true;
            errorNumber = 0;
            errorInformation = GetErrorInformation(errorNumber);

            // 1. Parse Response 
            if (!string.IsNullOrWhiteSpace(originalResponse))
            {
                // Get rid off '\r' and '\n'
                responseBody = originalResponse.Replace("\r", "");
                // Line breaks are removed everywhere, so a reply that arrives over several lines
                // is treated as one string.
                responseBody = responseBody.Replace("\n", "");

                // Find index of the last message that starts with Caption CommOKMark
                var lastIndex = responseBody.Length - 1;
                // The body is cut so that it starts at the last OK mark, or at the last ERR mark
                // when there is no OK, and runs to the end. For example, "ERR(6)\r\n" becomes
                // "ERR(6)". With no mark, the body is emptied and the reply stays an error.
                var startIndex = responseBody.LastIndexOf(CommOKMark);
                if (startIndex == -1)
                {
                    startIndex = responseBody.LastIndexOf(CommERRMark);
                }
                if (startIndex > -1 && startIndex < lastIndex)
                {
                    responseBody = responseBody.Substring(startIndex, lastIndex - startIndex + 1);
                }
                else
                {
                    responseBody = "";
                }

                // Check the captioned message
                if (responseBody.StartsWith(CommOKMark))
                {
                    // Replace removes every OK in the body, not just the leading one, and what
                    // remains is the payload. For example, "OK12.5,30.0,150.0" leaves
                    // "12.5,30.0,150.0".
                    responseBody = responseBody.Replace(CommOKMark, "");
                    isError = false;
                    errorNumber = 0;
                    errorInformation = GetErrorInformation(errorNumber);
                }
                else if (responseBody.StartsWith(CommERRMark))
                {
                    // Stripping the mark and the parentheses turns ERR(6) into "6". ERR(0) parses
                    // to 0 and counts as success. Text that is not an integer leaves errorNumber
                    // at 0 with isError true, and the code-106 block below reports it.
                    if (int.TryParse(responseBody.Replace(CommERRMark, "").Replace("(", "").Replace(")", ""), out errorNumber))
                    {
                        isError = errorNumber != 0;
                        errorInformation = GetErrorInformation(errorNumber);

                        if (isError)
                        {
                            // Codes 6 to 8 are reported through the collision event, and 100 to
                            // 103 each have their own event. Every other nonzero code goes to the
                            // generic error event.
                            switch (errorNumber)
                            {
                                case 6:
                                case 7:
                                case 8:
                                    OnAutoSamplerCollision?.Invoke(this, new AutoSamplerCollisionEventArgs
                                    {
                                        ErrorMessage = errorInformation
                                    });
                                    break;
                                case 102:
                                    OnAutoSamplerWrongMatType?.Invoke(this, new AutoSamplerErrorEventArgs
                                    {
                                        ErrorCode = errorNumber.ToString(),
                                        ErrorMessage = errorInformation
                                    });
                                    break;
                                case 101:
                                    OnAutoSamplerWrongSampleNumber?.Invoke(this, new AutoSamplerErrorEventArgs
                                    {
                                        ErrorCode = errorNumber.ToString(),
                                        ErrorMessage = errorInformation
                                    });
                                    break;
                                case 100:
                                    OnAutoSamplerWrongRackNumber?.Invoke(this, new AutoSamplerErrorEventArgs
                                    {
                                        ErrorCode = errorNumber.ToString(),
                                        ErrorMessage = errorInformation
                                    });
                                    break;
                                case 103:
                                    OnAutoSamplerWrongRackType?.Invoke(this, new AutoSamplerErrorEventArgs
                                    {
                                        ErrorCode = errorNumber.ToString(),
                                        ErrorMessage = errorInformation
                                    });
                                    break;
                                default:
                                    OnAutoSamplerError?.Invoke(this, new AutoSamplerErrorEventArgs
                                    {
                                        ErrorCode = errorNumber.ToString(),
                                        ErrorMessage = errorInformation
                                    });
                                    break;
                            }
                        }
                    }
                }
            }

            // This is reached for blank input, a reply with neither OK nor ERR, or an ERR whose
            // number would not parse. All of these are reported as code 106 through the generic
            // error event.
            if (isError && errorNumber == 0)
            {
                errorNumber = 106;
                errorInformation = GetErrorInformation(errorNumber);
                OnAutoSamplerError?.Invoke(this, new AutoSamplerErrorEventArgs
                {
                    ErrorCode = errorNumber.ToString(),
                    ErrorMessage = errorInformation
                });
            }
           
            // The success event carries the text GetErrorInformation gives for code 0. That text
            // was set either by the OK branch or by an ERR(0) reply.
            if (!isError)
            {
                OnAutoSamplerSucceeded?.Invoke(this, new AutoSamplerSucceededEventArgs
                {
                    Message = errorInformation
                });
            }

            // 2. Return value
            return !isError;
        }

        /// <summary>
        /// A reply can raise the success event inside ParseResponse and still return false here
        /// when its body is not three numbers, and the position then stays (0, 0, 0). For example,
        /// the body "12.5,30.0,150.0" gives X 12.5, Y 30.0 and Z 150.0.
        /// </summary>
        public override bool ParsePositionReadResponse(byte[] response, out NeedlePosition position, out bool isError,
            out int errorNumber, out string errorInformation)
        {
            // init. octs
            position = new NeedlePosition(0, 0, 0);

            if (ParseResponse(response, out string responseBody, out isError, out errorNumber, out errorInformation))
            {
                // RemoveEmptyEntries drops blanks, so "1,,2,3" still yields three parts. A body
                // with two or four values fails the length check.
                var responseArray = responseBody.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries); // x,y,z
                if (responseArray.Length == 3 &&
                    StringTools.TryParseDoubleWithOrWithoutCulture(responseArray[0], out double x) &&
                    StringTools.TryParseDoubleWithOrWithoutCulture(responseArray[1], out double y) &&
                    StringTools.TryParseDoubleWithOrWithoutCulture(responseArray[2], out double z))
                {
                    position = new NeedlePosition(x, y, z);
                    return true;
                }
            }

            return false;
        }
        #endregion
    }

    /// <summary>
    /// Each of the four subclasses only passes a fixed model to the base class and overrides Name
    /// and Description. All command building and reply parsing is inherited.
    /// </summary>
    public class AS_AIM3200 : AS_AIM3000SeriesOrIEHSeries
    {
        public AS_AIM3200(IList<Rack.AutoSamplerRackType> standardsRackSettings, IList<Rack.AutoSamplerRackType> sampleRackSettings)
            : base(AutoSampler.AutoSamplerModel.AIM3200, standardsRackSettings, sampleRackSettings)
        {

        }
        public AS_AIM3200(Mat mat)
            : base(AutoSampler.AutoSamplerModel.AIM3200, mat)
        {

        }

        public override string Name
        {
            get
            {
                return "AIM 3200 Auto Sampler";
            }
        }

        public override string Description
        {
            get
            {
                return "AIM 3200 Auto Sampler";
            }
        }
    }

    public class AS_AIM3300 : AS_AIM3000SeriesOrIEHSeries
    {
        public AS_AIM3300(IList<Rack.AutoSamplerRackType> standardsRackSettings, IList<Rack.AutoSamplerRackType> sampleRackSettings)
            : base(AutoSampler.AutoSamplerModel.AIM3300, standardsRackSettings, sampleRackSettings)
        {

        }

        public AS_AIM3300(Mat mat)
            : base(AutoSampler.AutoSamplerModel.AIM3300, mat)
        {
        }

        public override string Name
        {
            get
            {
                return "AIM 3300 Auto Sampler";
            }
        }

        public override string Description
        {
            get
            {
                return "AIM 3300 Auto Sampler";
            }
        }
    }

    public class AS_AIM3600 : AS_AIM3000SeriesOrIEHSeries
    {
        public AS_AIM3600(IList<Rack.AutoSamplerRackType> standardsRackSettings, IList<Rack.AutoSamplerRackType> sampleRackSettings)
            : base(AutoSampler.AutoSamplerModel.AIM3600, standardsRackSettings, sampleRackSettings)
        {

        }

        public AS_AIM3600(Mat mat)
            : base(AutoSampler.AutoSamplerModel.AIM3600, mat)
        {

        }

        public override string Name
        {
            get
            {
                return "AIM 3600 Auto Sampler";
            }
        }

        public override string Description
        {
            get
            {
                return "AIM 3600 Auto Sampler";
            }
        }
    }

    public class AS_IEH01 : AS_AIM3000SeriesOrIEHSeries
    {
        public AS_IEH01(IList<Rack.AutoSamplerRackType> standardsRackSettings, IList<Rack.AutoSamplerRackType> sampleRackSettings)
            : base(AutoSampler.AutoSamplerModel.IEH01, standardsRackSettings, sampleRackSettings)
        {

        }

        public AS_IEH01(Mat mat)
            : base(AutoSampler.AutoSamplerModel.IEH01, mat)
        {
        }

        public override string Name
        {
            get
            {
                return "IEH Auto Sampler";
            }
        }

        public override string Description
        {
            get
            {
                return "IEH Auto Sampler";
            }
        }
    }
}
