/*
 * Edits an override scenario node with the base FormScenarioEdit grid and no columns or controls
 * of its own. Its overrides add only the base columns, add no extra column styles, move the grid
 * up and stretch it, and set the window title.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

using System.Resources;
using System.Threading;
using Belnelia.SupplyChain.PIMS.PimsSET.Ex;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    public class FormScenarioEditOverride : FormScenarioEdit 
    {
        #region Member Data

        private Container components = null;

        private static ResourceManager rm;

        #endregion
        #region Construction (InitializeComponent)

        /// <summary>
        /// Sets the UI culture to match the current culture and replaces the static resource
        /// manager shared by all instances.
        /// </summary>
        public FormScenarioEditOverride(ScenarioNode ParentNode)
            : base(ParentNode)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", Assembly.GetExecutingAssembly());
        }

        public FormScenarioEditOverride()
        {

        }

        #region Main Columns

        protected override void AddOtherColumns()
        {
            base.AddOtherColumns();
        }

        /// <summary>
        /// Left empty so the grid shows no columns beyond the base set.
        /// </summary>
        protected override void LoadOtherColumnStyles()
        {
        }

        #endregion 

        #region Initial Layout

        protected override void InitializeLayout()
        {
            // The negative offset raises the grid's top by 76 pixels and, through the subtraction,
            // adds 76 to its height, so the bottom edge stays in place.
            int offset = -76;
            dataGrid1.Top += offset;
            dataGrid1.Height -= offset;
            this.Text = Strings.Override;
        }

        #endregion

        #region Boilerplate

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #endregion
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScenarioEditOverride));
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
            this.groupBoxDisplayValues.SuspendLayout();
            this.SuspendLayout();
            // 
            // FormScenarioEditOverride
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "FormScenarioEditOverride";
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
            this.groupBoxDisplayValues.ResumeLayout(false);
            this.groupBoxDisplayValues.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
