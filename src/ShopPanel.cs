using UnityEngine;
using UnityEngine.Events;

public class ShopPanel : SingletonMono<ShopPanel>
{
    // The scene wires this to close the panel.
    public UnityEvent onHardwareBackButtonClick;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            onHardwareBackButtonClick.Invoke();
        }
    }
}
