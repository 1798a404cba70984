namespace DirectX
{
    partial class DXForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            windowedButton = new System.Windows.Forms.Button();
            fullscreenButton = new System.Windows.Forms.Button();
            noprerotButton = new System.Windows.Forms.Button();
            displayLabel = new System.Windows.Forms.Label();
            resolutionLabel = new System.Windows.Forms.Label();
            noprerotRotTexButton = new System.Windows.Forms.Button();
            fullscreenRotTexButton = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // windowedButton
            // 
            windowedButton.Location = new System.Drawing.Point(236, 161);
            windowedButton.Name = "windowedButton";
            windowedButton.Size = new System.Drawing.Size(168, 70);
            windowedButton.TabIndex = 0;
            windowedButton.Text = "Windowed";
            windowedButton.UseVisualStyleBackColor = true;
            windowedButton.Click += windowed_Click;
            // 
            // fullscreenButton
            // 
            fullscreenButton.Location = new System.Drawing.Point(236, 258);
            fullscreenButton.Name = "fullscreenButton";
            fullscreenButton.Size = new System.Drawing.Size(168, 70);
            fullscreenButton.TabIndex = 1;
            fullscreenButton.Text = "Fullscreen";
            fullscreenButton.UseVisualStyleBackColor = true;
            fullscreenButton.Click += fullscreenButton_Click;
            // 
            // noprerotButton
            // 
            noprerotButton.Location = new System.Drawing.Point(236, 352);
            noprerotButton.Name = "noprerotButton";
            noprerotButton.Size = new System.Drawing.Size(168, 70);
            noprerotButton.TabIndex = 2;
            noprerotButton.Text = "Fullscreen (non-prerotated)";
            noprerotButton.UseVisualStyleBackColor = true;
            noprerotButton.Click += noprerotButton_Click;
            // 
            // displayLabel
            // 
            displayLabel.AutoSize = true;
            displayLabel.Location = new System.Drawing.Point(99, 69);
            displayLabel.Name = "displayLabel";
            displayLabel.Size = new System.Drawing.Size(131, 20);
            displayLabel.TabIndex = 3;
            displayLabel.Text = "Display resolution:";
            // 
            // resolutionLabel
            // 
            resolutionLabel.AutoSize = true;
            resolutionLabel.Location = new System.Drawing.Point(236, 69);
            resolutionLabel.Name = "resolutionLabel";
            resolutionLabel.Size = new System.Drawing.Size(0, 20);
            resolutionLabel.TabIndex = 4;
            // 
            // noprerotRotTexButton
            // 
            noprerotRotTexButton.Location = new System.Drawing.Point(439, 352);
            noprerotRotTexButton.Name = "noprerotRotTexButton";
            noprerotRotTexButton.Size = new System.Drawing.Size(168, 70);
            noprerotRotTexButton.TabIndex = 6;
            noprerotRotTexButton.Text = "Fullscreen (non-prerotated, rotate texture)";
            noprerotRotTexButton.UseVisualStyleBackColor = true;
            noprerotRotTexButton.Click += noprerotRotTexButton_Click;
            // 
            // fullscreenRotTexButton
            // 
            fullscreenRotTexButton.Location = new System.Drawing.Point(439, 258);
            fullscreenRotTexButton.Name = "fullscreenRotTexButton";
            fullscreenRotTexButton.Size = new System.Drawing.Size(168, 70);
            fullscreenRotTexButton.TabIndex = 5;
            fullscreenRotTexButton.Text = "Fullscreen (rotate texture)";
            fullscreenRotTexButton.UseVisualStyleBackColor = true;
            fullscreenRotTexButton.Click += fullscreenRotTexButton_Click;
            // 
            // DXForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1091, 646);
            Controls.Add(noprerotRotTexButton);
            Controls.Add(fullscreenRotTexButton);
            Controls.Add(resolutionLabel);
            Controls.Add(displayLabel);
            Controls.Add(noprerotButton);
            Controls.Add(fullscreenButton);
            Controls.Add(windowedButton);
            Name = "DXForm";
            Text = "DXForm";
            KeyDown += DXForm_KeyDown;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button windowedButton;
        private System.Windows.Forms.Button fullscreenButton;
        private System.Windows.Forms.Button noprerotButton;
        private System.Windows.Forms.Label displayLabel;
        private System.Windows.Forms.Label resolutionLabel;
        private System.Windows.Forms.Button noprerotRotTexButton;
        private System.Windows.Forms.Button fullscreenRotTexButton;
    }
}
