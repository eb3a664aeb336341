/*
 * Turns a Form into a borderless window with rounded corners that paints its own background, icon
 * and caption and supplies its own close, maximize and minimize buttons. The property setters
 * store a value and invalidate, and the button setters also rebuild their button. OnLoad calls
 * init, which removes the system border, sets the caption alignment and creates the buttons in
 * close, maximize, hide order, because each button takes its Left from the one created before it.
 * WndProc suppresses the system frame and answers hit tests near the edges so the frameless window
 * can still be resized. A left drag in the title band sends a system move command. The window
 * Region is cut to a rounded rectangle, removed during an interactive resize and rebuilt
 * afterwards or whenever OnPaint finds it no longer matches the window size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;

namespace UI{
    public class UIForm: Form{
    
        /// <summary>
        /// The three title-bar buttons are null while disabled or before init runs, and each setter
        /// disposes any earlier instance before it creates a new one.
        /// </summary>
        UIButton closeBut;
        UIButton maxBut;
        UIButton hideBut;
        
        bool centerCaption=false;
        [Browsable(true)]
        [Category("Appearance")]
        public bool CenterCaption
        {
            get { return centerCaption; }
            set
            {
                centerCaption = value;
                // Only Alignment changes here and only outside design mode; LineAlignment keeps
                // the value init gave it.
                if (!DesignMode) sf.Alignment = value ? StringAlignment.Center : StringAlignment.Near;
                Invalidate();
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        public bool UseCloseBut{
            get { return useCloseBut; }
            // Only the close button is rebuilt here; the maximize and hide buttons keep the Left
            // they got when they were created, and OnPaint re-aligns them only in design mode.
            set { 
                useCloseBut = value; 
                setCloseBut();
                Invalidate();
            }
        }
        
        [Browsable(true)]
        [Category("Appearance")]
        public bool UseMaxBut{
            get { return useMaxBut; }
            set { 
                useMaxBut = value; 
                setMaxBut();
                Invalidate();
            }
        }
        
        [Browsable(true)]
        [Category("Appearance")]
        public bool UseHideBut{
            get { return useHideBut; }
            set { 
                useHideBut = value; 
                setHideBut();
                Invalidate();
            }
        }

        /// <summary>
        /// Window class style that adds a drop shadow; CreateParams ORs it in outside design mode
        /// only.
        /// </summary>
        const int CS_DROP_SHADOW = 0x00020000;

        /// <summary>
        /// Shared caption format used by every DrawString in OnPaint; init sets both alignments and
        /// CenterCaption changes Alignment afterwards.
        /// </summary>
        private StringFormat sf = new StringFormat();
        /// <summary>
        /// Client rectangle captured by the hide button just before minimizing; onRestoreTimer
        /// compares it with the screen working area.
        /// </summary>
        Rectangle restoreRect;
        /// <summary>
        /// One-shot 10 ms timer started after SC_RESTORE; onRestoreTimer disables it on its first
        /// tick.
        /// </summary>
        private Timer restoreTimer = new Timer();

        /// <summary>
        /// Called at the end of every OnPaint, after the caption has been drawn.
        /// </summary>
        public Action OnRepaint=null;

        /// <summary>
        /// Backing fields for the overridden color properties; their setters store here and
        /// invalidate without passing the value on to the base Control.
        /// </summary>
        Color backColor;
        Color foreColor;

        bool useCloseBut=true;
        bool useMaxBut   =true;
        bool useHideBut  =true;
        /// <summary>
        /// Shared by the window Region and the painted outline; the setter only invalidates, so the
        /// Region takes a new radius only when updateRegion next runs.
        /// </summary>
        float radius=7;
        
        [Browsable(true)]
        [Category("Appearance")]
        public float Radius
        {
            get { return radius; }
            set { radius = value; Invalidate(); }
        }
        
        /// <summary>
        /// Gates caption drawing, drag-to-move, the popup menu and button creation; its setter
        /// neither creates nor removes buttons.
        /// </summary>
        bool useTitleBar=true;
        /// <summary>
        /// Gates every resize hit-test zone in WndProc.
        /// </summary>
        bool useResize=true;
        
        /// <summary>
        /// Filled in OnCreateControl from the designer host; read only to choose how a centered
        /// caption is placed.
        /// </summary>
        bool isDesignMode=false;

        [Browsable(true)]
        [Category("Appearance")]
        public override Color BackColor
        {
            get { return backColor; }
            set
            {
                backColor = value;
                Invalidate();
            }
        }
        [Browsable(true)]
        [Category("Appearance")]
        public override Color ForeColor
        {
            get { return foreColor; }
            set
            {
                foreColor = value;
                Invalidate();
            }
        }
        [Browsable(true)]
        [Category("Appearance")]
        public bool UseTitleBar {
            get { return useTitleBar; }
            set {
                useTitleBar = value;
                Invalidate();
            }
        }
        [Browsable(true)]
        [Category("Appearance")]
        public bool UseResize {
            get { return useResize; }
            set {
                useResize = value;
                Invalidate();
            }
        }
        
        /// <summary>
        /// Invoked after base wheel handling whenever it is assigned.
        /// </summary>
        public Action<MouseEventArgs> DoMouseWheel;
        
        //button h and w
        int buttonHeight = 20;
        /// <summary>
        /// With buttonTop 4 and height 20, the buttons end at y 24, inside the 28-pixel title band
        /// set by Padding.Top.
        /// </summary>
        int buttonWidth = 20;
        
        int buttonTop=4;
        
        /// <summary>
        /// Padding.Top 28 reserves the title band that OnMouseDown tests against. Opaque with
        /// AllPaintingInWmPaint plus the empty OnPaintBackground means OnPaint must cover every
        /// pixel itself.
        /// </summary>
        protected UIForm(){
            Padding=new Padding(4,28,4,4);
            
            backColor = UIConst.MainColor;
            StartPosition = FormStartPosition.CenterScreen;
            
            SetStyle(
                ControlStyles.UserPaint| 
                ControlStyles.Opaque| 
                ControlStyles.AllPaintingInWmPaint, true);

            SetStyle(
                ControlStyles.ResizeRedraw| 
                ControlStyles.SupportsTransparentBackColor| 
                ControlStyles.CacheText|
                ControlStyles.OptimizedDoubleBuffer, true);
            
            // The Region is built from the size at construction time; later size changes are
            // picked up by OnResizeEnd or by the bounds check in OnPaint.
            updateRegion();
            restoreTimer.Interval = 10;
            restoreTimer.Tick += new EventHandler(onRestoreTimer);
        }
        
        /// <summary>
        /// Runs once, shortly after a restore. It re-maximizes when the window filled the working
        /// area as it was hidden. For example, a working area of 0,0,1920,1040 equals a maximized
        /// client rectangle of 0,0,1920,1040. A working area whose origin is not 0,0 never matches,
        /// because a client rectangle always starts at 0,0.
        /// </summary>
        private void onRestoreTimer(object sender, EventArgs e){
            restoreTimer.Enabled = false;
            
            if (restoreRect==Screen.GetWorkingArea(this)){
                MaximizedBounds=Screen.FromHandle(Handle).WorkingArea;
                
                WindowState=FormWindowState.Maximized;
                Invalidate();
                Update();
            }
            
            // Growing and shrinking each dimension by one pixel forces a round trip through resize
            // handling at the same final size.
            Width+=1;Width-=1;
            Height+=1;Height-=1;
        }

        /// <summary>
        /// True only when the site provides an IDesignerHost whose root component is in design
        /// mode; an unsited form yields false.
        /// </summary>
        private bool getDesignMode()
        {
            IDesignerHost service = this.Site == null ? null : Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            return service != null && service.RootComponent.Site.DesignMode;
        }
        /// <summary>
        /// Replaces the whole GWL_STYLE value with the given styles and returns the previous style,
        /// narrowed to 32 bits by the int cast.
        /// </summary>
        public WinApi.User32.WindowStyles SetStyle(WinApi.User32.WindowStyles styles)
        {
            return (WinApi.User32.WindowStyles)(int)SetParam
                (
                    WinApi.User32.WindowLongFlags.GWL_STYLE, new IntPtr((int)styles)
                );
        }

        /// <summary>
        /// Reading Handle creates the window handle if it does not exist yet, so this can run
        /// before the form is shown.
        /// </summary>
        public IntPtr SetParam(WinApi.User32.WindowLongFlags index, IntPtr value)
        {
            return WinApi.User32.User32Methods.SetWindowLongPtr(Handle, (int)index, value);
        }
        /// <summary>
        /// Read when the handle is created; WS_EX_COMPOSITED makes the system double-buffer the
        /// window together with its child controls.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams p = base.CreateParams;
                if (!this.DesignMode)
                {
                    p.ClassStyle |= CS_DROP_SHADOW;
                    p.ExStyle |= 0x02000000; //WS_EX_COMPOSITED
                }
                return p;
            }
        }
        
        /// <summary>
        /// Left empty so no background erase happens; with the Opaque style, OnPaint's filled
        /// rounded rectangle is the only background.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e){
            
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (DoMouseWheel != null) DoMouseWheel(e);
        }
        /// <summary>
        /// Update repaints the caption at once instead of waiting for the next paint message.
        /// </summary>
        protected override void OnTextChanged(EventArgs e){
            base.OnTextChanged(e);
            Invalidate();
            Update();
        }
        
        /// <summary>
        /// The Site used by getDesignMode is in place by the time the control is created, so
        /// detection happens here rather than in the constructor.
        /// </summary>
        protected override void OnCreateControl(){
            base.OnCreateControl();
            isDesignMode=getDesignMode();
        }
        
        /// <summary>
        /// Inside the title band, a left press right of x 64 starts a window drag, and any other
        /// press opens the popup menu at the cursor. For example, a left click at (30,10) or a
        /// right click at (200,10) opens the menu, and a left click at (200,10) drags.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e){
            base.OnMouseDown(e);
            
            if (e.Button==MouseButtons.Left && e.X>64 && e.Y<Padding.Top && useTitleBar){
                // The mouse press captured the mouse for this form; releasing it lets the system
                // move loop take the mouse.
                Win32.ReleaseCapture();
                Win32.SendMessage(
                    Handle, 
                    0x0112, //WM_SYSCOMMAND
                    (IntPtr)0xF012, //SC_MOVE + HTCAPTION
                    IntPtr.Zero);
                // SendMessage returns only once the move has ended, so this repaints at the final
                // position.
                Refresh();
            }
            else if (e.Y<Padding.Top && useTitleBar){
                if (popupMenu!=null)
                    popupMenu.Show(PointToScreen(e.Location));
            }
        }
        
        [Browsable(true)]
        [Category("Appearance")]
        public UIPopupMenu PopupMenu{
            get { return popupMenu; }
            set { popupMenu=value; }
        }
        UIPopupMenu popupMenu=null;
        
        protected override void OnLoad(EventArgs e){
            // init runs before base.OnLoad, so the border is already removed and the buttons exist
            // when Load handlers run.
            init();
            
            StartPosition=FormStartPosition.CenterScreen;
            base.OnLoad(e);
            Invalidate();
            Update();
        }
        
        /// <summary>
        /// Creates the button when enabled and disposes it otherwise; a call while enabled
        /// replaces an earlier button.
        /// </summary>
        private void setCloseBut(){
            if (UseCloseBut && useTitleBar){
                closeBut?.Dispose();
                closeBut = new UIButton();
                closeBut.Parent = this;
                closeBut.Height = buttonHeight;
                closeBut.Width = buttonWidth;
                closeBut.Text = "";
                closeBut.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                // Aligns the button to the right edge; for example, Width 400 and Padding.Right 4
                // give 400 - 4 - 4 - 20 = 372, and the right anchor keeps it there as the form
                // resizes.
                closeBut.Left = Width - Padding.Right - 4 - closeBut.Width;
                closeBut.Top = buttonTop;
                closeBut.RoundRad=3;
                closeBut.Text="X";
                closeBut.Font = new Font(new FontFamily("Arial Black"), 10, FontStyle.Bold);
                closeBut.ForeColor = Color.LightGray;
                closeBut.HLColor = Color.FromArgb(190, 250, 20,20);
                // Close() runs first and raises Closed itself; OnCloseByButton fires last.
                closeBut.Click += (object sender, EventArgs e) => {
                    this.Close();
                    if (OnCloseByButton != null) OnCloseByButton();
            };
                closeBut.RefreshBrush();
            }
            else{
                if (closeBut!=null){
                    closeBut.Dispose();
                    closeBut=null;
                }
            }
        }
        
        /// <summary>
        /// Raised only by the close button, after Close has run.
        /// </summary>
        public Action OnCloseByButton;
        
        Action onRestore = null;
        
        /// <summary>
        /// Same pattern as setCloseBut; the button sits 2 pixels left of the close button, or at
        /// the right edge when there is none, for example 372 - 2 - 20 = 350.
        /// </summary>
        private void setMaxBut(){
            if (UseMaxBut && useTitleBar){
                maxBut?.Dispose();
                maxBut = new UIButton();
                maxBut.Parent = this;
                maxBut.Height = buttonHeight;
                maxBut.Width = buttonWidth;
                maxBut.Text = "p";
                maxBut.Font = new Font(new FontFamily("Wingdings"), 10);
                maxBut.ForeColor = Color.LightGray;
                if (closeBut!=null) maxBut.Left = closeBut.Left - 2 - maxBut.Width;
                else maxBut.Left = Width - Padding.Right - 4 - maxBut.Width;
                maxBut.Top = buttonTop;
                maxBut.RoundRad=3;
                maxBut.HLColor = Color.FromArgb(190, 255, 160, 20);
                maxBut.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                maxBut.Click += (object sender, EventArgs e) => {
                    if (WindowState==FormWindowState.Maximized) WindowState = FormWindowState.Normal;
                    else{
                        // MaximizedBounds is set to the working area of the form's current screen
                        // so the maximized window stops at the taskbar.
                        MaximizedBounds=Screen.FromHandle(Handle).WorkingArea;
                        WindowState=FormWindowState.Maximized;
                    }
                    Invalidate();
                    Update();
                };
                maxBut.RefreshBrush();
            }
            else{
                if (maxBut!=null){
                    maxBut.Dispose();
                    maxBut=null;
                }
            }
        }

        /// <summary>
        /// The button is placed 2 pixels left of the nearest existing button to its right
        /// (maximize, then close, then the right edge), for example 350 - 2 - 20 = 328.
        /// </summary>
        private void setHideBut(){
            if (UseHideBut && useTitleBar){
                hideBut?.Dispose();
                hideBut = new UIButton();
                hideBut.Parent = this;
                hideBut.Height = buttonHeight;
                hideBut.Width = buttonWidth;
                hideBut.Text = "";
                if (maxBut!=null) hideBut.Left = maxBut.Left - 2 - hideBut.Width;
                else if (closeBut!=null) hideBut.Left = closeBut.Left - 2 - hideBut.Width;
                else hideBut.Left = Width - Padding.Right - 4 - hideBut.Width;
                hideBut.Top = buttonTop;
                hideBut.RoundRad=3;
                hideBut.TextY=-4;
                hideBut.Text="_";
                hideBut.Font = new Font(new FontFamily("Arial Black"), 12, FontStyle.Bold);
                hideBut.ForeColor = Color.LightGray;
                hideBut.HLColor=Color.FromArgb(190, 25, 180, 20);
                hideBut.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                hideBut.Click += (object sender, EventArgs e) => {
                    // Records the size at the moment of hiding, so after a restore onRestoreTimer
                    // can tell whether the window had been filling the working area.
                    restoreRect = this.ClientRectangle;
                    MaximizedBounds = this.ClientRectangle;
                    WindowState = FormWindowState.Minimized;
            };

                hideBut.RefreshBrush();
            }
            else{
                if (hideBut!=null){
                    hideBut.Dispose();
                    hideBut=null;
                }
            }
        }

        /// <summary>
        /// The caption alignment is set here at load; CenterCaption's setter changes it later.
        /// </summary>
        private void init(){
            // The system border is removed at load rather than in the constructor.
            FormBorderStyle =FormBorderStyle.None;
            if (!DesignMode){
                if (centerCaption)
                {
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Center;
                }
                else
                {
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Near;
                }
                
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            }
            // This order must stay: setMaxBut reads closeBut and setHideBut reads maxBut and
            // closeBut to compute their Left.
            setCloseBut();
            setMaxBut();
            setHideBut();
        }

        /// <summary>
        /// Disposes the old Region before replacing it. The new shape clips drawing and mouse hits
        /// to the rounded rectangle of the current client size.
        /// </summary>
        private void updateRegion(){
            if (this.Region != null){
                this.Region.Dispose();
            }
            this.Region = new Region(GR.GetRoundedRect(ClientRectangle, radius));
        }

        /// <summary>
        /// Removing the Region during a drag keeps the window from being clipped to its old size;
        /// OnResizeEnd rebuilds it.
        /// </summary>
        protected override void OnResizeBegin(EventArgs e){
            if (Region!=null){
                Region.Dispose();
                Region = null;
            }
            base.OnResizeBegin(e);
        }
        
        protected override void OnResizeEnd(EventArgs e){
            updateRegion();
            base.OnResizeEnd(e);
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            // In the designer the buttons are re-aligned on every paint with the same formulas as
            // the setters, and Left is assigned only when it differs, so an unchanged layout is
            // not touched again.
            if (this.DesignMode){
                if (UseCloseBut && useTitleBar && closeBut != null)
                {
                    if (closeBut.Left != Width - Padding.Right - 4 - closeBut.Width)
                    {
                        closeBut.Left = Width - Padding.Right - 4 - closeBut.Width;
                    }
                }
                if (UseMaxBut && useTitleBar && maxBut != null){
                    if (closeBut!=null){
                        if (maxBut.Left!=closeBut.Left - 2 - maxBut.Width) maxBut.Left=closeBut.Left - 2 - maxBut.Width;
                    }
                    else{
                        if (maxBut.Left!=Width - Padding.Right - 4 - maxBut.Width) maxBut.Left=Width - Padding.Right - 4 - maxBut.Width;
                    }
                }
                
                if (UseHideBut && useTitleBar && hideBut != null){
                    if (maxBut!=null){
                        if (hideBut.Left!=maxBut.Left - 2 - hideBut.Width) hideBut.Left=maxBut.Left - 2 - hideBut.Width;
                    }
                    else if (closeBut!=null){
                        if (hideBut.Left!=closeBut.Left - 2 - hideBut.Width) hideBut.Left=closeBut.Left - 2 - hideBut.Width;
                    }
                    else{
                        if (hideBut.Left!=Width - Padding.Right - 4 - hideBut.Width) hideBut.Left=Width - Padding.Right - 4 - hideBut.Width;
                    }
                }
            }
            
            // Rebuilds the Region when it has drifted more than 1 pixel from the window size, for
            // example after a maximize or a size set in code. A Region of 400x300 on a window now
            // 500x300 differs by 100 and is rebuilt. A null Region during a drag is skipped.
            if (this.Region!=null){
                var a=Region.GetBounds(e.Graphics);
                if (Math.Abs(a.Width-Width)>1 || Math.Abs(a.Height-Height)>1){
                    updateRegion();
                }
            }
            
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // The shape is drawn to Width-1 and Height-1 so the outline stays inside the window.
            GR.FillRoundRectangle(e.Graphics, UIConst.MainBrush, 0, 0, Width-1, Height-1, radius);
            GR.DrawRoundRectangle(e.Graphics, UIConst.MainPenLight50_1_7, 0, 0, Width-1, Height-1, radius);
             
            if (useTitleBar) {
                // ind is the x where the caption starts: 6, moved past the icon plus a 2-pixel
                // gap. An icon drawn 16 wide moves it to 6 + 16 + 2 = 24.
                int ind = 6;
                
                // The stock WinForms icon is compared by reference and not drawn, so only an icon
                // that was set is shown.
                if (Icon != null && ShowIcon && Icon != FormUtils.DefaultFormIcon) {
                    if (e.Graphics.InterpolationMode!=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic)
                        e.Graphics.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    int l = (Icon.Width < UIConst.FORM_ICON_SIZE) ? Icon.Width : UIConst.FORM_ICON_SIZE;
                    int h = (Icon.Height < UIConst.FORM_ICON_SIZE) ? Icon.Height : UIConst.FORM_ICON_SIZE;
                    e.Graphics.DrawIcon(Icon, new Rectangle(ind, 4, l, h));
                    ind += (l + 2);
                }
                if (centerCaption) {
                    // In the designer, sf keeps near alignment, so the text is measured and
                    // centered by hand. At run time sf centers it within a full-width rectangle.
                    // In both paths a shadow drawn 1 pixel lower sits under the text.
                    if (isDesignMode) {
                        SizeF sz = e.Graphics.MeasureString(Text, UIConst.FormTitleFont);
                        e.Graphics.DrawString(Text, UIConst.FormTitleFont, UIConst.BrushTextShadow, (Width - sz.Width) / 2 + 1, 8, sf);
                        e.Graphics.DrawString(Text, UIConst.FormTitleFont, UIConst.TextBrush, (Width - sz.Width) / 2, 7, sf);
                    }
                    else {
                        Rectangle rTxt = new Rectangle(0, 0, Width, UIConst.FORM_ICON_SIZE + 4);
                        e.Graphics.DrawString(Text, UIConst.FormTitleFont, UIConst.BrushTextShadow, UIConst.Add(rTxt, 1), sf);
                        e.Graphics.DrawString(Text, UIConst.FormTitleFont, UIConst.TextBrush, rTxt, sf);
                    }
                }
                else {
                    // The left-aligned caption starts after the icon; its rectangle is as wide as
                    // the whole window.
                    Rectangle r = new Rectangle(ind, 4, Width, UIConst.FORM_ICON_SIZE);
                    e.Graphics.DrawString(Text, UIConst.FormTitleFont, UIConst.BrushTextShadow, UIConst.Add(r, 1), sf);
                    e.Graphics.DrawString(Text, UIConst.FormTitleFont, UIConst.TextBrush, r, sf);
                }
            }
            if (OnRepaint!=null) OnRepaint();
        }
        
        protected override void WndProc(ref Message m)
        {
            switch(m.Msg)
            {
                // WM_GETTEXT, WM_GETTEXTLENGTH, WM_ERASEBKGND and WM_NCCALCSIZE are answered
                // without default handling, so no system frame or caption is calculated. The client
                // then covers the whole window, so WM_NCPAINT has no frame to paint; it goes on to
                // the default handling, without which Mono never repaints an uncovered window.
                case 0x0D:
                case 0x0E:
                case 0x14:
                case 0x83:
                    m.Result = new IntPtr(1);
                    return;
                case 0x0112:  //WM_SYSCOMMAND
                {
                    // The base handles the restore first, then the timer lets onRestoreTimer run
                    // after the restore has completed.
                    if (m.WParam==new IntPtr(0xF120)) //SC_RESTORE
                    {
                        base.WndProc(ref m);
                        restoreTimer.Enabled = true;
                        if (onRestore != null) onRestore();
                        return;
                    }
                    if (m.WParam==new IntPtr(61488)) //SC_MAXIMIZE
                    {
                        base.WndProc(ref m);
                        if (onRestore != null) onRestore();
                        return;
                    }
                }
                    break;
                case 0x84: // WM_NCHITTEST
                {
                    // LParam holds screen coordinates, x in the low word and y in the high word;
                    // the short casts keep negative values on monitors left of or above the
                    // primary one.
                    int ptx = (short)(m.LParam.ToInt64() & 0xffff);
                    int pty = (short)((m.LParam.ToInt64() & 0xffff0000)>>16);
                    Point p=PointToClient(new Point(ptx, pty));
                    Size clSz=ClientSize;
                    // The zones are tested in order: the 16-pixel bottom corner first, so it wins
                    // over the bottom and side edges, then top, bottom, left and right strips of 6
                    // pixels. In a 400x300 client, (390,295) returns the corner and (200,3)
                    // returns HTTOP. A point outside every zone, or any point while useResize is
                    // false, goes to the base.
                    if (useResize && p.X >= clSz.Width - 16 && p.Y >= clSz.Height - 16 && clSz.Height >= 16)
                    {
                        m.Result = IsMirrored ? (IntPtr)16 : (IntPtr)17; //HTBOTTOMLEFT : HTBOTTOMRIGHT
                        return;
                    }
                    if (useResize && p.Y <=6 && clSz.Height >= 6)
                    {
                        m.Result = (IntPtr)(0xC); //HTTOP;
                        return;
                    }
                    if (useResize && p.Y >= clSz.Height - 6 && p.X < clSz.Width)
                    {
                        m.Result = (IntPtr)(15); //HTBOTTOM;
                        return;
                    }
                    if (useResize && p.X <= 6 && p.Y>0 && p.Y < clSz.Height)
                    {
                        m.Result = (IntPtr)10;//HTLEFT;
                        return;
                    }
                    if (useResize && p.X >= clSz.Width - 6 && p.X<=clSz.Width && p.Y>0 && p.Y < clSz.Height)
                    {
                        m.Result = (IntPtr)11; //HTRIGHT;
                        return;
                    }
                    break;
                }
            }
            
            base.WndProc(ref m);
        }
    }
    public static class FormUtils
    {
        /// <summary>
        /// Lazily reads the non-public static DefaultIcon of Form through reflection and caches it.
        /// If the property is not found, the result stays null and the lookup runs again on the
        /// next call.
        /// </summary>
        private static Icon _defaultFormIcon;
        public static Icon DefaultFormIcon
        {
            get
            {
                if (_defaultFormIcon == null)
                {
                    var prop =
                        typeof(System.Windows.Forms.Form).GetProperty("DefaultIcon", BindingFlags.NonPublic | BindingFlags.Static);
                    if (prop != null) _defaultFormIcon = (Icon)(prop.GetValue(null, null));
                }
                return _defaultFormIcon;
            }
        }
    }
}
