using System;
using System.ComponentModel;

namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// Represents the configuration for a function.
    /// </summary>
    [Serializable]
    public class FunctionConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionConfiguration"/> class.
        /// </summary>
        public FunctionConfiguration()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionConfiguration"/> class.
        /// </summary>
        /// <param name="functionId">The function id.</param>
        /// <param name="enabled">If set to <c>true</c>, the function is enabled.</param>
        public FunctionConfiguration(int functionId, bool enabled)
            : this(functionId, enabled, "Name")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionConfiguration"/> class.
        /// </summary>
        /// <param name="functionId">The function id.</param>
        /// <param name="enabled">If set to <c>true</c> the function is enabled.</param>
        /// <param name="name">The name of the function.</param>
        public FunctionConfiguration(int functionId, bool enabled, string name)
        {
            // No validation takes place. The name may be null when this overload is called
            // directly.
            this.FunctionID = functionId;
            this.FunctionEnabled = enabled;
            // The two-argument overload passes the placeholder "Name" here, so those instances
            // never have a null name.
            this.FunctionName = name;
        }

        /// <summary>
        /// Gets or sets the function id.
        /// </summary>
        [Category("Function ID")]
        [Description("The function id")]
        public int FunctionID { get; set; }

        /// <summary>
        /// Gets or sets the name of the function.
        /// </summary>
        [Category("Function ID")]
        [Description("The function description")]
        public string FunctionName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this function is enabled or not.
        /// </summary>
        [Category("Function ID")]
        [Description("Enable this function")]
        public bool FunctionEnabled { get; set; }
    }
}
