/*
 * Maps an autosampler model to a fresh instance of the matching MatLayout subclass, one new object
 * per call.
 */
using static WelmeTia.Devices.AS.AutoSampler;

namespace WelmeTia.Devices.AS
{
    public static class MatLayoutFactory
    {
        public static MatLayout Create(AutoSamplerModel autoSamplerModel)
        {
            switch (autoSamplerModel)
            {
                case AutoSamplerModel.AIM3200:
                    return new MatLayout_AIM3200();
                case AutoSamplerModel.AIM3300:
                    return new MatLayout_AIM3300();
                case AutoSamplerModel.AIM3600:
                    return new MatLayout_AIM3600();
                case AutoSamplerModel.IEH01:
                    return new MatLayout_IEH01();
                // Any other model value, including one cast from an undefined number, throws
                // NotImplementedException, which Mat.Create passes on.
                default:
                    throw new NotImplementedException();
            }
        }
        
    }
}
