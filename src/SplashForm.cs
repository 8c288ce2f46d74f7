using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Окно, которое показывает ход распаковки встроенного архива.
/// </summary>
internal class SplashForm : Form {
    private readonly Label status = new Label();
    private readonly ProgressBar progress = new ProgressBar();

    public SplashForm() {
        Text = "Voxa Pixel";
        FormBorderStyle = FormBorderStyle.FixedSingle;
        ControlBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        ClientSize = new Size(420, 70);
        status.Text = "Voxa Pixel: Установка и распаковка...";
        status.Dock = DockStyle.Top;
        status.TextAlign = ContentAlignment.MiddleCenter;
        progress.Dock = DockStyle.Bottom;
        Controls.Add(status);
        Controls.Add(progress);
        // Поток распаковки может обратиться к окну раньше, чем Application.Run его покажет.
        CreateHandle();
    }

    public void UpdateProgress(int percent, string text) {
        BeginInvoke((Action)delegate() { progress.Value = percent; status.Text = text; });
    }
}
