/*
 * Registers an installer that setup tooling finds through the RunInstaller attribute. Each
 * install-phase override only passes its saved-state dictionary on to the base Installer, so
 * installation behaves exactly as the default does. The component container created by the
 * constructor is released in Dispose.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace DeliveryMaster
{
    [RunInstaller(true)]
    public class Installer1 : Installer
    {
        private IContainer components;

        public Installer1()
        {
            InitializeComponent();
        }

        protected override void OnCommitted(System.Collections.IDictionary savedState)
        {
            base.OnCommitted(savedState);
        }

        public override void Install(System.Collections.IDictionary savedState)
        {
            base.Install(savedState);
        }

        public override void Commit(System.Collections.IDictionary savedState)
        {

            base.Commit(savedState);
        }

        public override void Rollback(System.Collections.IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        protected override void Dispose(bool disposing)
        {
            // components is set only by InitializeComponent, so the null check covers an instance
            // whose construction did not finish.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
