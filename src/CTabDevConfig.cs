using System.Windows.Forms;
using System;
using PRIRIRO;
using System.Drawing;

public class CTabDevConfig : PRIRIRO.ConfigView {

    public class Data{

        public class Output{
            public Panel panel;
            public Button button;

            public Button legacyIcon;

            public Output(Panel panel){
                this.panel = panel;
                button = null;
            }

            public bool Visible{
                set { panel.Visible = value; button.Visible = value; }
            }
        }

        public Panel panel;
        public Output[] output;
        public CTabRefTp.Data ref_tp;
        public HelpTopicEventHandler help_topic;

        public Data() {
            output = new Output[2];
            ref_tp = new CTabRefTp.Data();
        }
    }

    public delegate void GroupChangeEventHandler(int mask, bool alignment);
    public event RequestEventHandler Request;
    public event GroupChangeEventHandler GroupChange;
    public delegate void ConfigEventHandler(CDevice device);
    public event ConfigEventHandler ConfigChange;
    public delegate void LoadFileEventHandler(string filename);
    public event LoadFileEventHandler LoadFile;
    Data m_data;
    CTabDevOut[] m_out;
    CDevice m_dev;
    SatInputCtrl m_inputCtrl;

    protected void raise_Request(object sender, CRequest request) {
        RequestEventHandler handler = Request;
        if(handler != null)
            handler(sender, request);
    }

    protected void raise_GroupChange(int mask, bool alignment) {
        GroupChangeEventHandler handler = GroupChange;
        if(handler != null)
            handler(mask, alignment);
    }

    protected void raise_ConfigChange(CDevice device) {
        ConfigEventHandler handler = ConfigChange;
        if(handler != null)
            handler(device);
    }

    protected void raise_LoadFile(string filename) {
        LoadFileEventHandler handler = LoadFile;
        if(handler != null)
            handler(filename);
    }

    public CTabDevConfig(CResource resource, Data data){
        m_data = data;
        m_writeMultiConfigPortInc = 2;
        this.
        m_inputCtrl = new PRIRIRO.SatInputCtrl(resource);
        this.Controls.Add(m_inputCtrl);
        m_inputCtrl.BringToFront();

        m_inputCtrl.InputChanged += new SatInputCtrl.InputSetChangeEventHandler(onHybridInputChanged);

        m_wires.BringToFront();
        this.cmdPanel.BringToFront();
        this.outputBtn0.BringToFront();
        this.outputBtn1.BringToFront();

        this.legacyIcon0.Image = resource.get(CResource.ICON.LEGACY);
        this.legacyIcon1.Image = resource.get(CResource.ICON.LEGACY);

        Image arrowIcon = resource.get(CResource.ICON.ARROW_RIGHT);


        CTabRefTp tabref = new CTabRefTp(resource, m_data.ref_tp);
        tabref.Help += data.help_topic;

        // adding new tabs
        m_out = new CTabDevOut[data.output.Length];
        for(int i=0; i<m_out.Length; i++) {
            if(i==0) {
                m_out[0] = new CTabDevOut(0, resource, tabref, tab1SkyPage, tab1Page2, tab1Page3);
                m_out[0].m_data.grid.Name = "grid-0";
                m_data.output[0] = new Data.Output(splitContainerR.Panel1);
                tab1Page1.Controls.Add(m_out[0].m_data);
                m_data.output[0].button = this.outputBtn0;
                m_data.output[0].legacyIcon = this.legacyIcon0;
            }
            else {
                m_out[i] = new CTabDevOut(i, resource, tabref, tab2SkyPage, tab2Page2, tab2Page3);
                m_out[i].m_data.grid.Name = "grid-1";
                m_data.output[i] = new Data.Output(splitContainerR.Panel2);
                tab2Page1.Controls.Add(m_out[i].m_data);
                m_data.output[i].button = this.outputBtn1;
                m_data.output[i].legacyIcon = this.legacyIcon1;
            }

            data.output[i].button.Text = "";
            data.output[i].button.Size = new System.Drawing.Size(24, 24);
            data.output[i].button.Image = arrowIcon;
            data.output[i].button.Click += new System.EventHandler(this.button_Click);
            data.output[i].legacyIcon.Click += new System.EventHandler(this.button_Click);
            data.output[i].legacyIcon.BringToFront();
            m_out[i].m_data.ChannelCmdEvent += new PRIRIRO.UserBandsGrid.ChannelCmdEventHandler(onGridCmd);
            m_out[i].m_allignGrid.ChannelCmdEvent += new PRIRIRO.UserBandsGrid.ChannelCmdEventHandler(onGridCmd);

        }

        saveFileBtn.Text = resource.get(CResource.STRING.SAVE_TO_FILE);
        saveFileBtn.Click += new System.EventHandler(this.control_Click);

        sendProgrammerBtn.Text = resource.get(CResource.STRING.SAVE_TO_PROGRAMMER);
        sendProgrammerBtn.Click += new System.EventHandler(this.control_Click);
        send2OduBtn.Text = resource.get(CResource.STRING.SAVE_TO_DEVICE);
        send2OduBtn.Click += new System.EventHandler(this.control_Click);
        

        readOduBtn.Click += new System.EventHandler(this.control_Click);

        this.AllowDrop = true;
        this.DragEnter += new DragEventHandler(this.onDragEnter);
        this.DragDrop += new DragEventHandler(this.onDragDrop);
        this.DragLeave += new EventHandler(this.onDragLeave);
    }

    public void setConfig(CDevice dev){

        CDevChannel.Config channel = dev != null ? dev.CurrentChannelConfig : null;
        if(channel != null) {

            m_dev = dev;  
            if(dev.SN != null || dev.HWID != null) {
                serialNumber.Visible = true;
                serialNumber.Text = dev.getSerialHwid();
            }else serialNumber.Visible = false;

            m_wires.Visible = !dev.DMDU;

            if((byte)(dev.RuntimeCfg >> 8) == 38 && !dev.DMDU) {

                cwSetupLabel.Visible = true;
                if(dev.RuntimeFw >= 0x27080000) 
                {
                    CWToneSetup cwSetup = dev.cwSetup;
                    if(cwSetup != null)
                        cwSetupLabel.Text = " DMDU LNB Type2 \r\n CW Setup:  " + cwSetup.toString(10400);
                    else
                        cwSetupLabel.Text = " DMDU LNB Type2";
                }
                else
                    cwSetupLabel.Text = " DMDU LNB Type1";
            }
            else
                cwSetupLabel.Visible = false;

            oduLogBtn.Visible = !dev.DMDU;
            send2OduBtn.Visible = !dev.DMDU;
            sendProgrammerBtn.Visible = !dev.DMDU;

            if(dev.DMDU) {

                this.pictureBox.Size = new System.Drawing.Size(400, 400);
                this.pictureBox.Image = (Image)CVersion.Instance().getItemImage(6092);
                dmduProgInfo.Visible = true;
                dmduListView.Visible = true;
                dmduListViewTitle.Visible = true;
                dmduListView.Items.Clear();

                byte fpVersion = (byte)((int)dev.RuntimeCfg & 0x00FF);

                itemLabel.Text = "Item: " + dev;
                String progMsg = "Item 6092 - operates LNB Type 1";

                if(dev.RuntimeFw >= 24)
                    progMsg += " and Type 2";

                progMsg += "\r\nFW: ";
                if(dev.RuntimeFw != 0)
                    progMsg += CStringConverter.firmware((ushort)dev.RuntimeFw, '.');


                if(dev.SN != null || dev.HWID != null)
                    progMsg += ",   " + dev.getSerialHwid();

                serialNumber.Visible = false;

                ListViewItem item1 = new ListViewItem("Type 1");
                item1.UseItemStyleForSubItems = true;
                item1.SubItems.Add("Frequency Plan v" + fpVersion);

                dmduListView.Items.Add(item1);

                ListViewItem item2 = new ListViewItem("Type 2");
                item2.UseItemStyleForSubItems = true;
                String str = "Frequency Plan v" + fpVersion;
                CWToneSetup cwTmp = dev.cwSetup;
                if(cwTmp != null)
                    str = "FP v" + fpVersion + ",  CW Tone: " + cwTmp.toString(10400);

                item2.SubItems.Add(str);

                dmduListView.Items.Add(item2);
                #if (!__MonoCS__)
                dmduListView.EnsureVisible(1);    //Causes exception on freebsd
                #endif
                itemLabel.Font = fwLabel.Font;
                itemPanel.SetFlowBreak(configLabel, true);
                itemPanel.WrapContents = true;
                itemPanel.PerformLayout();
                dmduProgInfo.Text = progMsg;
                fwLabel.Text = "";

            }
            else {

                if(dev.Image.Height > 400)
                    this.pictureBox.Size = new System.Drawing.Size(400, dev.Image.Height);
                else {
                    pictureBox.SizeMode = PictureBoxSizeMode.Normal;
                    this.pictureBox.Size = new System.Drawing.Size(400, 400);
                }

                this.pictureBox.Image = dev.Image;

                int item = dev.GetPictureItem();
                if(item != dev.Item)
                    this.pictureBox.Image = (Image)CVersion.Instance().getItemImage(item);

                // pin position update
                Size imageSize = pictureBox.Size;


                m_wires.setPictureHeight(imageSize.Height);

                dmduProgInfo.Visible = false;
                dmduListView.Visible = false;
                dmduListViewTitle.Visible = false;

                itemLabel.Text = "Item: " + dev;
                fwLabel.Text = "FW: ";
                itemLabel.Font = boldFont;

                itemPanel.SetFlowBreak(configLabel, false);
                itemPanel.PerformLayout();

            }

            // common statement for DMDU and System
            configLabel.Text = "Configuration: " + CStringConverter.firmware(dev.RuntimeCfg, '.');

            
            if((dev.RuntimeFw != 0) && (!dev.DMDU)) {
                fwLabel.Text = "FW: " + CStringConverter.firmware(dev.RuntimeFw, '.');
            }

            // legacy state
            if(dev.Config.Legacy) {
                DevOutput port = dev.Port[0];
                if((dev.LegacyMask & port.Mask) != 0)
                    outLabel1.Text = "Legacy output";
                else
                    outLabel1.Text = "No signal";

                outLabel2.Text = "Legacy output";
            }
            else {
                this.outLabel1.Text = "No signal";
                this.outLabel2.Text = "No signal";
            }
            this.SetStaticMode(dev.Config.Mode == CDevChannel.MODE.FIXED);

            // dlnb state
            CDevConfig config = dev.Config;
            if(config.Mode == CDevChannel.MODE.FIXED && config.Dlnb) {
                SetDlnbStatus(config.DlnbStatus);
            }
            else {
                dlnbStatus.Visible = false;
            }

            // update the tabs that control alignment configuration
            int tabIndex = 1;
            if(dev.Channel.Align.getItemsCount(15) > 0) {
                Module1.InsertTab(tabCtrl1, tab1Page2, 1);
                Module1.InsertTab(tabCtrl2, tab2Page2, 1);
                tabIndex = 2;
            }
            else {
                tabCtrl1.TabPages.Remove(tab1Page2); tab1Page2.Visible = false;
                tabCtrl2.TabPages.Remove(tab2Page2); tab2Page2.Visible = false;
            }
            // update the satlink tab
            bool sat_ids = (dev.Channel.SatCR.getItemsCount(15) > 0);

            if(dev.Config.SupportSky && sat_ids) {
                Module1.InsertTab(tabCtrl1, tab1SkyPage, tabIndex);
                Module1.InsertTab(tabCtrl2, tab2SkyPage, tabIndex);
            }
            else {
                tabCtrl1.TabPages.Remove(tab1SkyPage); tab1SkyPage.Visible = false;
                tabCtrl2.TabPages.Remove(tab2SkyPage); tab2SkyPage.Visible = false;
            }



            // pick up the media range
            CRange range = dev.Range;
            for(int i=0; i<channel.cfg.Length; ++i) {
                channel.cfg[i].Range = range;
                DB_DEV_Config cfg = channel.cfg[i];
                if(!cfg.Handled) {
                    cfg.Handled = true;
                    channel.cfg[i].MapChanged += new DB_DEV_Config.MapChangedEventHandler(this.onMapChanged);
                    channel.cfg[i].StandardChanged += new DB_DEV_Config.StandardChangedEventHandler(this.onStandardChanged);
                    channel.cfg[i].ConfigChanged += new DB_DEV_Config.ConfigChangedEventHandler(this.onConfigChanged);
                }
            }



            int x = this.pictureBox.Location.X;
            int y = this.pictureBox.Location.Y;


            bool legacyIconOnTop = false;
            Point[] pt = new Point[4];

            pt[0] = new Point(x, y);
            pt[1] = new Point(x, y);
            pt[2] = new Point(x, y + 60);
            pt[3] = new Point(x, y + 90);

            m_wires.Clear();

            if(setItemPosition(dev.GetPictureItem(), x, y, pt, out legacyIconOnTop) == false) {
                int itemBase = (int)CVersion.Instance().findBaseItem((ushort)dev.Item);
                setItemPosition(itemBase, x, y, pt, out legacyIconOnTop);
            }

            if(m_dev.Config.Remap)
                check_mapping(channel);


            m_dev.checkConfig(null);

            for(int i=0; i<m_out.Length; ++i) {
                bool var = (i < dev.Port.Length);
                m_data.output[i].Visible = var && !dev.DMDU;

                Button legacyIcon = m_data.output[i].legacyIcon;

                if(legacyIcon != null)
                    legacyIcon.Visible = var && !dev.DMDU;

                if(var) {
                    uint dmask = (uint)dev.Port[i].Mask;

                    m_data.output[i].panel.Visible = (dmask != 0);
                    m_data.output[i].button.Enabled = (dmask != 0);

                    if((int)dev.Config.Output == (int)CDevConfig.OUTPUT.INDEPENDENT)
                        if(i == 0)
                            this.ShowOutput1Label((dev.getItemsCount(dmask) == 0));
                        else if(i == 1)
                            this.ShowOutput2Label((dev.getItemsCount(dmask) == 0));

                    m_out[i].setConfig(dev, dmask);

                    m_data.output[i].button.Location = pt[i];

                    if(m_data.output[i].legacyIcon != null) {

                        if((dev.LegacyMask & dmask) != 0) {
                            int offset = 0;
                            Point ptOL = pt[i];
                            Boolean arrowLeft = dev.supportLegacyAtStartup(i);

                            if(!dev.Config.Legacy || !arrowLeft)
                                offset = 1;
                                
                            if(i == 0 && legacyIconOnTop)
                                ptOL.Y -= m_data.output[0].button.Size.Height;
                            else ptOL.Y += m_data.output[i].button.Size.Height;


                            m_data.output[i].legacyIcon.Location = ptOL;
                            m_data.output[i].legacyIcon.Enabled = arrowLeft;

                            if(offset == 0 )
                                m_data.output[i].legacyIcon.ImageAlign = ContentAlignment.MiddleLeft;
                            else
                                m_data.output[i].legacyIcon.ImageAlign = ContentAlignment.MiddleRight;

                            
                        }
                        else
                            m_data.output[i].legacyIcon.Visible = false;
                    }


                    m_out[i].updateUserbandChecking();
                }

            }

            this.SetSharedMode(dev.Config.Output == CDevConfig.OUTPUT.SHARED);

            if(!dev.DMDU) {
                ControlPos loPoint = this.getLoCtrl();
                ControlPos hiPoint = this.getHiCtrl();

                this.m_wires.SetEndPoints(hiPoint, loPoint, true);
            }
        }

        GC.KeepAlive(this);
    }

    private bool setItemPosition(int itemNum, int x, int y, Point[] pt, out bool legacyIconOnTop) {
        int itemX = -1;
        uint itemY = 0;
        legacyIconOnTop = false;
        int chipNumber;
        bool legacyOnTop;

        switch(itemNum) {
            case 5151:
            case 5350:
            case 5351:
            case 5357:
            case 5374:
            case 5405:
            case 5619:
                itemX = 54; itemY = 206;
                pt[0] = new Point(x + 388, y + 188);
                pt[1] = new Point(x + 388, y + 290);
                m_wires.SetStartPoint(pt[0], 0);
                m_wires.SetStartPoint(pt[1], 1);
                break;

            case 5294:
            case 5373:
            case 5376:
            case 5377:
            case 5387:
            case 5623:
                itemX = 52; itemY = 208;
                pt[0] = new Point(x + 388, y + 188);
                pt[1] = new Point(x + 388, y + 290);
                m_wires.SetStartPoint(pt[0], 0);
                m_wires.SetStartPoint(pt[1], 1);
                break;

            case 5156:
                itemX = 60; itemY = 244;
                pt[0] = new Point(x + 395, y + 153);
                pt[1] = new Point(x + 395, y + 220);
                m_wires.SetStartPoint(pt[0], 0);
                m_wires.SetStartPoint(pt[1], 1);
                break;

            case 5227:
                itemX = 60; itemY = 246;
                pt[0] = new Point(x + 395, y + 242);
                m_wires.SetStartPoint(pt[0], 2);
                break;

            case 5643:
                itemX = 62; itemY = 208;
                pt[0] = new Point(x + 395, y + 188);
                pt[1] = new Point(x + 395, y + 290);
                m_wires.SetStartPoint(pt[0], 0);
                m_wires.SetStartPoint(pt[1], 1);
                break;

            case 5228:
            case 5235:
            case 5274:
            case 5275:
            case 5278:
            case 5334:
            case 5335:
            case 5349:
            case 5398:
            case 5404:
            case 5436:
            case 5437:
            case 5707:
                pt[0] = new Point(x + 305, y + 327);
                m_wires.SetStartPoint(pt[0], 2);
                break;

            case 5237:
            case 5238:
            case 5360:
            case 5375:
            case 5699:
                pt[0] = new Point(x + 333, y + 230);
                m_wires.SetStartPoint(pt[0], 2);
                break;

            case 5520:
            case 5521:
            case 5612:
            case 5613:
            case 5641:
            case 5656:
            case 5787:
                pt[0] = new Point(x + 335, y + 260);
                m_wires.SetStartPoint(pt[0], 2);
                break;

            case 5615:
            case 5642:
            case 5655:
            case 5679:
            case 5687:
            case 5693:
            case 5694:
            case 5700:
            case 5703:
            case 5704:
            case 5764:
                pt[0] = new Point(x + 335, y + 255);
                m_wires.SetStartPoint(pt[0], 2);
                break;

            case 5762:
                pt[0] = new Point(x + 356, y + 336);
                m_wires.SetStartPoint(pt[0], 2);
                break;

            case 5763:
                pt[0] = new Point(x + 335, y + 312);
                m_wires.SetStartPoint(pt[0], 2);
                break;

            case 6051:
                pt[0] = new Point(x + 252, y + 338);
                m_wires.SetStartPoint(pt[0], 2);
                break;

            case 6262:
                pt[0] = new Point(x + 214, y + 302);
                m_wires.SetStartPoint(pt[0], 2);
                break;

            case 5611:
            case 6198:
            case 6217:
                pt[0] = new Point(x + 328, y + 168);
                m_wires.SetStartPoint(pt[0], 2);
                break;

            case 5621:
            case 5658:
            case 5814:
                pt[0] = new Point(x + 338, y + 264);
                pt[1] = new Point(x + 314, y + 264);
                m_wires.SetStartPoint(pt[1], 1, true);
                m_wires.SetStartPoint(pt[0], 0, false);
                break;

            case 5657:
                pt[0] = new Point(x + 335, y + 255);
                pt[1] = new Point(x + 260, y + 255);
                m_wires.SetStartPoint(pt[1], 1, true);
                m_wires.SetStartPoint(pt[0], 0, false);
                break;

            case 5620:
                itemX = 144; itemY = 158;
                m_dev.getOutputChipNumber();
                m_dev.updateOutputOffset(pt);
                m_wires.SetStartPoint(pt[1], 1, true);
                m_wires.SetStartPoint(pt[0], 0, false);
                break;

            case 6113:
            case 6114:
                itemX = 50; itemY = 330;
                pt[0] = new Point(x + 165, y + 280);
                pt[1] = new Point(x + 220, y + 280);
                m_dev.updateOutputOffset(pt);
                this.m_wires.SetStartPoint(pt[0], 1, true);
                this.m_wires.SetStartPoint(pt[1], 0, false);
                break;

            case 5412:
            case 5413:
            case 6097:
            case 6098:
                itemX = 70; itemY = 172;
                int chipNum = (int)m_dev.getOutputChipNumber();

                if(chipNum > 0) {
                    pt[0] = new Point(x + 334, y + chipNum * 93 + 146);
                    pt[1] = new Point(x + 334, y + chipNum * 92 + 194);
                }
                else {
                    pt[0] = new Point(x + 334, y + 146);
                    pt[1] = new Point(x + 334, y + 194);
                }

                this.m_wires.SetStartPoint(pt[0], 0);
                this.m_wires.SetStartPoint(pt[1], 1);
                break;

            case 5457:
            case 5458:
            case 5760:
                itemX = 134; itemY = 130;
                chipNumber = (int)m_dev.getOutputChipNumber();
                legacyOnTop = (chipNumber == 1 || chipNumber == 3) ? true : false;
                legacyIconOnTop = true;
                m_dev.updateOutputOffset(pt);
                m_wires.SetStartPoint(pt[0], 0, legacyOnTop);
                m_wires.SetStartPoint(pt[1], 1, legacyOnTop);
                break;

            case 6099:
            case 6100:
                itemX = 118; itemY = 160;
                chipNumber = (int)m_dev.getOutputChipNumber();
                legacyOnTop = (chipNumber == 0 || chipNumber == 2) ? true : false;
                legacyIconOnTop = true;
                m_dev.updateOutputOffset(pt);
                m_wires.SetStartPoint(pt[0], 0, legacyOnTop);
                m_wires.SetStartPoint(pt[1], 1, legacyOnTop);
                updateSize();
                break;

            case 6207:
            case 6208:
                itemX = 122; itemY = 130;
                chipNumber = (int)m_dev.getOutputChipNumber();
                legacyOnTop = (chipNumber == 0 || chipNumber == 2 || chipNumber == 4) ? true : false;
                legacyIconOnTop = true;
                m_dev.updateOutputOffset(pt);
                m_wires.SetStartPoint(pt[0], 0, legacyOnTop);
                m_wires.SetStartPoint(pt[1], 1, legacyOnTop);
                updateSize();
                break;

            case 5851:
            case 5852:
                itemX = 105; itemY = 285;
                pt[0] = new Point(x + 10, y + 152);
                m_wires.SetStartPoint(pt[0], 2, true);
                break;

            case 6061:
                itemX = 95; itemY = 274;
                pt[0] = new Point(x + 8, y + 152);
                m_wires.SetStartPoint(pt[0], 2, true);
                break;

            default:
                return false;
        }

        m_inputCtrl.setLOFreqs(m_dev.LOFConfiguration, m_dev.getInputConfig());

        byte code = 0xFF;
        bool reset_message = false;

        CFrameQueryOEM oem = m_dev.OemQuery;
        if(oem != null) {
            code = oem.ResetCode;
            reset_message = ((m_dev.OemQuery.PIO & 1) != 0);
        }


        if(itemX >= 0) {
            m_inputCtrl.setInputMode((byte)m_dev.Config.Input, false, code, reset_message);
            m_inputCtrl.setPosition((uint)itemX, itemY);
        }
        else {
            m_inputCtrl.setInputMode((byte)m_dev.Config.Input, true, code, reset_message);
            m_inputCtrl.setPosition(100, 200);
        }

        return true;
    }

    public CDevice getCurrentDevice() {
        return m_dev;
    }

    public void updateSize() {

        Form f = this.Parent as Form;
        if(f != null && f.WindowState == FormWindowState.Normal) {
            Size size = f.ClientSize;
            if(size.Height < 720) {
                size.Height = 720;
                f.ClientSize = size;
            }
        }
    }

    public void onDeviceChanged(CDevice dev) {
        if(this.InvokeRequired) {
            this.Invoke(new DeviceChangedEventHandler(this.onDeviceChanged), new object[] { dev });
        }
        else {
            setConfig(dev);
        }
    }

    public delegate void DeviceChangedEventHandler(CDevice dev);

    public void onProgrammerDetection(bool detected) {
        this.sendProgrammerBtn.Enabled = detected;
        this.send2OduBtn.Enabled = detected;
        this.readOduBtn.Enabled = detected;
    }

    public void onTabVisibleChanged(bool visible) {
        this.Visible = visible;

        if(visible) {
            this.BringToFront();
            this.Invalidate();
        }
    }

    // editing ---------------------------------

    public void onGridCmd(ChannelCmd cmd, int outputIdx) {
        if(cmd == ChannelCmd.SELECTION_CHANGE || cmd == ChannelCmd.AddRemove) {
            bool on_align = IsAlignmentTab(outputIdx);
            int grpMask = (int)m_out[outputIdx].grpMask();
            CDevice currentDevice = this.m_dev;
            if(currentDevice.Config.Output == CDevConfig.OUTPUT.SHARED || on_align)
                grpMask = currentDevice.GroupMask;

            raise_GroupChange(grpMask, on_align);
        }
    }
    // listeners ---------------------------------

    private void control_Click(object sender, System.EventArgs e) {
        if(sender != this.readOduBtn) {
            if(m_dev.Errors) {
                Module1.showError("The current configuration is invalid\nSome errors have to be fixed prior continuing");
                if(sender == this.send2OduBtn || sender == this.sendProgrammerBtn) {
                    GC.KeepAlive(this);
                    return;
                }
            }
            else if(m_dev.Warnings) {
                if(Module1.askYesNo(this, "The current configuration raised some warnings\nDo you want do ignore them ?") == false) {
                    GC.KeepAlive(this);
                    return;
                }
            }
        }

        if(sender == this.saveFileBtn) {
            m_dev.ToLocalFile();
        }
        else if(sender == this.sendProgrammerBtn) {
            CRequest opt = new CRequest(CRequest.TYPE.PROGRAMMER_SEND_FRAME);
            CRequest request = m_dev.ToDsq(null);

            if(request != null)
                opt.Filter = request.Filter;

            this.raise_Request(this, opt);
        }
        else if(sender == this.send2OduBtn) {
            CRequest req = new CRequest(CRequest.TYPE.DEVICE_PROBE);
            req.Done = new System.Action<CRequest>(this.onDeviceProbed);
            m_writeMultiConfigStep = 0;
            m_writeMultiConfigSize = 1;
            m_writeConfigVersion = m_dev.RuntimeCfg;

            this.raise_Request(this, req);
        }
        else if(sender == this.readOduBtn) {
            CRequest req = new CRequest(CRequest.TYPE.DEVICE_LOAD);
            this.raise_Request(this, req);
        }
        GC.KeepAlive(this);
    }

    private void button_Click(object sender, System.EventArgs e) {
        for(int i=0; i<m_out.Length; ++i) {
            if(sender == m_data.output[i].button) {
                bool onAlign = IsAlignmentTab(i);
                int grpMask = (int)m_out[i].grpMask();
                CDevice currentDevice = this.m_dev;
                if(currentDevice.Config.Output == CDevConfig.OUTPUT.SHARED || onAlign)
                    grpMask = currentDevice.GroupMask;

                raise_GroupChange(grpMask, onAlign);
            }
            if(sender == m_data.output[i].legacyIcon) {
                CDevConfig cfg = m_dev.Config;
                cfg.Legacy = (cfg.Legacy == true) ? false : true;
                raise_ConfigChange(m_dev);
            }
        }
    }

    // drag and drop

    private void onDragEnter(object sender, DragEventArgs e) {
        if(Module1.getDroppedFile(e) != null) {
            e.Effect = DragDropEffects.Copy;
        }
        GC.KeepAlive(this);
    }

    private void onDragDrop(object sender, DragEventArgs e) {
        string path = Module1.getDroppedFile(e);
        if(path != null) {
            raise_LoadFile(path);
            GC.KeepAlive(this);
        }
        else GC.KeepAlive(this);
    }

    private void onDragLeave(object sender, System.EventArgs e) {}

    // --------------------------------

    private void onMapChanged(DB_DEV_Config sender, int index) {
        CDevChannel.Config channel = m_dev != null ? m_dev.CurrentChannelConfig : null;

        if(channel != null) {
            uint tmpMask = channel.map;
            int channelNumber = 0;
            while(tmpMask != 0) {
                if((tmpMask & 1) != 0) channelNumber++;
                tmpMask >>= 1;
            }
            uint script = 0;

            for(int i = 0; i < m_out.Length; ++i) {
                if(m_data.output[i].panel.Visible) {
                    if(m_out[i].hold(sender))
                        m_out[i].remap(sender, index);
                    script |= m_out[i].map();
                }
            }

            for(int i = 0; i < 32; i++) {
                int tmpNumber = 0;
                tmpMask = script;

                while(tmpMask != 0) {
                    if((tmpMask & 1) != 0) tmpNumber++;
                    tmpMask >>= 1;
                }

                if(channelNumber > tmpNumber)
                    script |= (uint)(1 << i + index);
                else
                    break;
            }

            channel.map = script;

            for(int i = 0; i < m_out.Length; ++i) {
                if(m_data.output[i].panel.Visible)
                    m_out[i].updateUserbandMapping(script);
            }

            GC.KeepAlive(this);
        }
    }

    private void onStandardChanged(DB_DEV_Config sender, STANDARD standard) {
        CDevChannel.Config channel = m_dev != null ? m_dev.CurrentChannelConfig : null;

        if(channel != null) {
            uint script = 0;
            sender._Standard = standard;

            for(int i = 0; i < m_out.Length; ++i) {
                if(m_data.output[i].panel.Visible)
                    script |= m_out[i].map();
            }

            channel.map = script;

            for(int i = 0; i < m_out.Length; ++i) {
                if(m_data.output[i].panel.Visible) {
                    m_out[i].updateUserband();
                    m_out[i].updateUserbandMapping(channel.map);
                }
            }
        }
    }

    private void onConfigChanged(DB_DEV_Config sender) {
        CDevice dev = m_dev;

        if(dev != null) {
            dev.checkConfig(sender);

            for(int i = 0; i < m_out.Length; ++i) {
                if(m_data.output[i].panel.Visible)
                    m_out[i].updateUserbandChecking();
            }
        }
    }

    private void onHybridInputChanged(int setNum, byte sat, byte group) {
        CLornerexResetDBExt resetDB = new CLornerexResetDBExt();
        resetDB.OEM = 0xFE;

        if(setNum == 0) {
            resetDB.DatabaseID = CLornerexResetDB.Database.DB_0_DEFAULT;
        }
        else if(setNum == 1) {
            resetDB.DatabaseID = CLornerexResetDB.Database.DB_1_WIDEBAND;
        }
        else if(setNum ==2) {
            resetDB.DatabaseID = CLornerexResetDB.Database.DB_2_FACTORY_TEST;
        }
        else if(setNum == 3) {
            resetDB.DatabaseID = CLornerexResetDB.Database.DB_3;
        }


        CRequest req = new CRequest(new CFrameQueryOEM());
        req.Done = new System.Action<CRequest>(this.onQueryOEM);
        CRequestList list = new CRequestList();

        if(setNum >= 0) {
            resetDB.setSat(sat);
            resetDB.setSatGroup(group);
            list.pushBack(new CRequest(resetDB));
        }

        list.pushBack(req);

        this.raise_Request(this, list);
    }

    private void onDeviceProbed(CRequest req) {
        if(this.InvokeRequired) {
            this.Invoke(new System.Action<CRequest>(this.onDeviceProbed), new object[] { req });
        }
        else {
            CVersion.Probe probe = req.Probe;
            if(probe != null) {
                CDevice[] cdevs = probe.Devices;
                if(cdevs != null) {
                    int length = cdevs.Length;
                    if(length != 0) {
                        if(length != 1 || cdevs[0] != m_dev) {
                            uint p = cdevs[0].ProdCfg;
                            bool isCompatible = CVersion.isCompatibleDevice(m_dev.RuntimeCfg, p);

                            if(Module1.FULL_VERSION == true && isCompatible == false) {
                                if(Module1.confirmWarning(this, "There is a mismatch between the current configuration and the connected device.\nContinue ?") == false) {
                                    GC.KeepAlive(this);
                                    return;
                                }
                            }
                            else if(isCompatible == false) {
                                Module1.showError("The connected device was not properly recognized");
                                GC.KeepAlive(this);
                                return;
                            }
                            else {
                                if(Module1.confirmWarning(this, "There is a mismatch between the current configuration and the connected device\nThe current database will be converted to the right format") == false) {
                                    GC.KeepAlive(this);
                                    return;
                                }
                            }
                        }



                        int item = req.Probe.Devices[0].Item;

                        if(item == 5412 || item == 5413) {
                            m_writeMultiConfigSize = 2;
                            m_writeMultiConfigStep = 1;
                            m_writeMultiConfigPortInc = 2;
                            uint secondInstanceNum = req.Probe.Devices[0].getOutputChipNumber();
                            m_writeMultiConfigInstance = secondInstanceNum;
                            m_dev.setOutputChipNumber(secondInstanceNum);
                        }

                        if(req.Probe.Devices[0].Item == 5620) {
                            m_writeMultiConfigSize = 3;
                            m_writeMultiConfigStep = 1;
                            m_writeMultiConfigPortInc = 1;
                            uint secondInstanceNum = req.Probe.Devices[0].getOutputChipNumber();
                            m_writeMultiConfigInstance = secondInstanceNum;
                            m_dev.setOutputChipNumber(secondInstanceNum);
                        }

                        if(item == 5458 || item == 5457) {
                            m_writeMultiConfigSize = 4;
                            m_writeMultiConfigStep = 1;
                            m_writeMultiConfigPortInc = 2;
                            uint secondInstanceNum = req.Probe.Devices[0].getOutputChipNumber();
                            m_writeMultiConfigInstance = secondInstanceNum;
                            m_dev.setOutputChipNumber(secondInstanceNum);
                        }


                        string msg = Module1.getConnectMsg(m_writeMultiConfigInstance, (int)m_writeMultiConfigPortInc);

                        if(m_writeMultiConfigStep == 1
                        || m_writeMultiConfigStep == 2) {
                            if(Module1.askOkCancel(this, msg) == false) {
                                GC.KeepAlive(this);
                                return;
                            }
                        }

                        CRequestList list = new CRequestList();
                        list.Probe = req.Probe;

                        // update the product configuration raw only for the same kind of device models
                        uint lc = req.Probe.Devices[0].ProdCfg;
                        if((m_dev.RuntimeCfg >> 8) == (lc >> 8))
                            m_dev.RuntimeCfg = lc;

                        if(Module1.FULL_VERSION == true) {
                            m_dev.RuntimeCfg = m_writeConfigVersion;
                            list.createProgRequest(m_dev.ToDsq(null));
                        }
                        else
                            list.createProgRequest(m_dev.ToDsq(req.Probe.FriendlyName));


                        list.setDoneAction(this.onDeviceConfigured);

                        this.raise_Request(this, list);


                        GC.KeepAlive(this);
                        return;

                    }
                }
            }
            Module1.showError("The connected device was not properly recognized");
            GC.KeepAlive(this);
        }
    }

    uint m_writeMultiConfigStep;
    uint m_writeMultiConfigSize;
    uint m_writeMultiConfigPortInc;
    uint m_writeMultiConfigInstance;
    uint m_writeConfigVersion;

    private void onDeviceConfigured(CRequest req) {
        if(this.InvokeRequired) {
            this.Invoke(new System.Action<CRequest>(this.onDeviceConfigured), new object[] { req });
        }
        else {
            if(m_writeMultiConfigStep != 0) {
                if(m_writeMultiConfigStep != m_writeMultiConfigSize) {
                    uint step = m_writeMultiConfigInstance + 1;
                    m_writeMultiConfigInstance = step;
                    if(step >= m_writeMultiConfigSize)
                            m_writeMultiConfigInstance = 0;

                    m_dev.setOutputChipNumber(m_writeMultiConfigInstance);
                    onDeviceChanged(m_dev);

                    if(Module1.askOkCancel(this, Module1.getConnectMsg(m_writeMultiConfigInstance, (int)m_writeMultiConfigPortInc)) == false) {
                        GC.KeepAlive(this);
                        return;
                    }

                    m_writeMultiConfigStep++;
                    CRequestList list = new CRequestList();


                    list.createProgRequest(m_dev.ToDsq(null));
                    list.setDoneAction(this.onDeviceConfigured);
                    this.raise_Request(this, list);

                    GC.KeepAlive(this);
                    return;
                }
            }

            if(Module1.askYesNo(this, "You need to restart the device to take the modification into acount.\nWould you like to perform a reset now ?")) {
                this.raise_Request(this, new CRequest(new CFrameReset()));
            }

            GC.KeepAlive(this);
        }
    }
    private void onQueryOEM(CRequest req) {
        if(this.InvokeRequired) {
            this.Invoke(new System.Action<CRequest>(this.onQueryOEM), new object[] { req });
        }
        else {
            CFilter filter = req.Filter;
            if(filter != null) {
                CFrameQueryOEM oem = filter as CFrameQueryOEM;

                m_dev.refreshLegacyFromDB();

                m_dev.OemQuery = oem;
                this.setConfig(m_dev); 
            }
        }
    }
    /// <summary>Adjusts the stream map so that the number of enabled streams
    /// matches the largest number of standards found in one group</summary>
    /// <param name="channel">channel configuration</param>
    private void check_mapping(CDevChannel.Config channel) {
        if(channel.mode == CDevChannel.MODE.DYNAMIC) {
            int[] standardPolRook = new int[4];
            int maxStd = 0;

            for(int i = 0; i < channel.cfg.Length; i++) {
                DB_DEV_Config std = channel.cfg[i];

                if(!std.Available || ((byte)std._Standard & 0x01) == 0)
                    continue;

                for(int k = 0; k < standardPolRook.Length; k++) {
                    if((std.Group & (1 << k)) == 0)
                        continue;

                    standardPolRook[k]++;
                    if(standardPolRook[k] > maxStd)
                        maxStd = standardPolRook[k];
                }
            }

            uint map = channel.map;
            int j;
            int mapCounter;

            /* got the number of enabled set of streams */
            for(j = 0, mapCounter = 0; map != 0; map >>= 1) {
                if((map & 1) != 0) mapCounter++;
            }

            for(j = 0; j < 32; j++) {
                if((channel.map & (1 << j)) != 0)
                    break;
            }

            if(j == 32) j = 0;

            if(mapCounter < maxStd) {
                for(int i = j; i < j + 32; i++) {
                    channel.map = (uint)(channel.map | (1 << (i < 32 ? i : j + 31 - i)));
                    
                    int mapCount;
                    uint tmpMap = channel.map;

                    /* got the number of enabled set of streams */
                    for(mapCount = 0; tmpMap != 0; tmpMap >>= 1) {
                        if((tmpMap & 1) != 0) mapCount++;
                    }

                    if(mapCount == maxStd)
                        break;
                }
            }

            if(mapCounter > maxStd) {
                for(int i = 31; i >= 0; i--) {
                    channel.map = (uint)(channel.map & ~(1 << i));

                    int mapCount;
                    uint tmpMap = channel.map;

                    /* got the number of enabled set of streams */
                    for(mapCount = 0; tmpMap != 0; tmpMap >>= 1) {
                        if((tmpMap & 1) != 0) mapCount++;
                    }

                    if(mapCount == maxStd)
                        break;
                }
            }

            GC.KeepAlive(this);
        }
    }
}
