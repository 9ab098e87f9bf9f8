/*
 * Shows a license text panel that starts closed, swaps visibility with its open button, and closes
 * again whenever the menu's openShopAction fires.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class LicenseManager : MonoBehaviour
{
    [Header("UI")]
    public Text licenseText;
    public Button OpenLicenseButton;
    public GameObject LicensePanel;
    [Multiline]
    public string license = string.Empty;
    bool isOpen;

    void Awake()
    {
        ViewLicense(false);   

        // Trimming makes whitespace-only text count as empty, which leaves licenseText unchanged.
        license = license.Trim();

        if (license.Length > 0)
        {
            if (licenseText)
                licenseText.text = license;
        }

    }


    void Start()
    {
        if (MenuManager.Instance)
        {
            MenuManager.Instance.openShopAction += CloseLicense;
        }
    }

    void CloseLicense()
    {
        ViewLicense(false);
    }

    public void ViewLicense(bool opened)
    {
        isOpen = opened;
        // The button and panel always take opposite visibility, and any unassigned reference is
        // skipped.
        if (OpenLicenseButton)
            OpenLicenseButton.gameObject.SetActive(!isOpen);

        if (LicensePanel)
            LicensePanel.SetActive(isOpen);
    }


}
