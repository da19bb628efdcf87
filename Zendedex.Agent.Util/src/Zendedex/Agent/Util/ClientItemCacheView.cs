/*
 * A read-only Windows Forms grid over a table from an injected provider, fetched in the Load
 * handler rather than in the constructor; a load failure is logged and shown in a message box, not
 * rethrown.
 */
using System;
using System.Windows.Forms;
using Elderen.Diagnostics;

namespace Zendedex.Agent.Util
{
    /// <summary>
    /// Lists the client items of the local cache (type, name, last update, whether an update is
    /// required), as IClientItemCacheDataProvider loads them when the window opens.
    /// </summary>
    public class ClientItemCacheView : Form
    {
        readonly IClientItemCacheDataProvider _cacheDataProv;

        DataGridView dataGrid;

        public ClientItemCacheView(IClientItemCacheDataProvider cacheDataProv)
        {
            _cacheDataProv = cacheDataProv;

            InitializeComponent();

            Load += (s, e) =>
            {
                try
                {
                    dataGrid.DataSource = _cacheDataProv.LoadClientItemData();
                    // The id column exists only after the DataSource assignment generates columns,
                    // so hiding it must follow the binding.
                    dataGrid.Columns[ClientItemCacheDataProvider.GridColumnItemId].Visible = false;
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, "Unable to load the client item cache.");
                    MessageBox.Show("Unable to load the client item cache.\n\n" + ex.Message, "Client Item Cache", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            };
        }

        private void InitializeComponent()
        {
            this.dataGrid = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.ReadOnly = true;
            this.dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // ClientItemCacheView
            // 
            this.ClientSize = new System.Drawing.Size(760, 420);
            this.Controls.Add(this.dataGrid);
            this.Name = "ClientItemCacheView";
            this.Text = "Client Item Cache";
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
