/*
 * Builds the complete QC condition set for each supported analysis method. Each base Create starts
 * an empty BaseQcConditions and walks every value of the SampleTypeOf26002700 enum. For each value
 * it merges in the conditions that the method's sample-type factory returns, and it merges the
 * method-level conditions last. The V2 factories hold no rules of their own and return whatever
 * their base method's Create builds, so both versions get identical conditions. Create allocates a
 * new top-level set on each call, so separate calls share no container.
 */
namespace WelmeTia.Devices.EvteRia.QC.Conditions
{
    public class QcConditionsFactoryForEpa1630 : IQcConditionForMethodFactory
    {
        public static IQcConditions Create()
        {
            BaseQcConditions qcConditions = new();
            // Enum.GetValues yields every declared member, so a newly added enum value reaches
            // each sample-type factory. The switch-based factories in this document throw
            // NotImplementedException for a value they have no case for, and that makes Create
            // fail for the whole method.
            foreach (var sType in Enum.GetValues<Types.SampleTypeOf26002700>())
            {
                qcConditions.AddConditions(QcConditionsForEpa1630SampleTypeFactory.CreateQcConditionForSampleType(sType), true);
            }
            // The method-level conditions are merged after all the sample-type sets, so they come
            // last in the combined collection.
            qcConditions.AddConditions(new QcConditionsOfMethodLevelOfEpa1630(), true);
            return qcConditions;
        }
    }

    public class QcConditionsFactoryForEpa1631 : IQcConditionForMethodFactory
    {
        public static IQcConditions Create()
        {
            BaseQcConditions qcConditions = new();
            foreach (var sType in Enum.GetValues<Types.SampleTypeOf26002700>())
            {
                qcConditions.AddConditions(QcConditionsForEpa1631SampleTypeFactory.CreateQcConditionForSampleType(sType), true);
            }
            qcConditions.AddConditions(new QcConditionsOfMethodLevelOfEpa1631(), true);
            return qcConditions;
        }
    }

    public class QcConditionsFactoryForEpa1631V2 : IQcConditionForMethodFactory
    {
        public static IQcConditions Create()
        {
            // Delegates entirely to the EPA 1631 build, so changing the 1631 rules changes this
            // version too.
            return QcConditionsFactoryForEpa1631.Create();
        }
    }

    public class QcConditionsFactoryForEpa2457 : IQcConditionForMethodFactory
    {
        public static IQcConditions Create()
        {
            BaseQcConditions qcConditions = new();
            foreach (var sType in Enum.GetValues<Types.SampleTypeOf26002700>())
            {
                qcConditions.AddConditions(QcConditionsForEpa2457SampleTypeFactory.CreateQcConditionForSampleType(sType), true);
            }
            qcConditions.AddConditions(new QcConditionsOfMethodLevelOfEpa2457(), true);
            return qcConditions;
        }
    }

    public class QcConditionsFactoryForEpa2457V2 : IQcConditionForMethodFactory
    {
        public static IQcConditions Create()
        {
            // Uses the same delegation as the other V2 factories: it returns a fresh set from
            // QcConditionsFactoryForEpa2457.Create.
            return QcConditionsFactoryForEpa2457.Create();
        }
    }

    public class QcConditionsFactoryForAstmD6350 : IQcConditionForMethodFactory
    {
        public static IQcConditions Create()
        {
            BaseQcConditions qcConditions = new();
            foreach (var sType in Enum.GetValues<Types.SampleTypeOf26002700>())
            {
                qcConditions.AddConditions(QcConditionsForAstmD6350SampleTypeFactory.CreateQcConditionForSampleType(sType), true);
            }
            qcConditions.AddConditions(new QcConditionsOfMethodLevelOfAstmD6350(), true);
            return qcConditions;
        }
    }

    public class QcConditionsFactoryForAstmD6350V2 : IQcConditionForMethodFactory
    {
        public static IQcConditions Create()
        {
            return QcConditionsFactoryForAstmD6350.Create();
        }
    }

    public class QcConditionsFactoryForEpaIO5 : IQcConditionForMethodFactory
    {
        public static IQcConditions Create()
        {
            BaseQcConditions qcConditions = new();
            foreach (var sType in Enum.GetValues<Types.SampleTypeOf26002700>())
            {
                qcConditions.AddConditions(QcConditionsForEpaIO5SampleTypeFactory.CreateQcConditionForSampleType(sType), true);
            }
            qcConditions.AddConditions(new QcConditionsOfMethodLevelOfEpaIO5(), true);
            return qcConditions;
        }
    }

    public class QcConditionsFactoryForEpaIO5V2 : IQcConditionForMethodFactory
    {
        public static IQcConditions Create()
        {
            return QcConditionsFactoryForEpaIO5.Create();
        }
    }


}
