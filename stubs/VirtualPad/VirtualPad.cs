// Stand-in for a game controller, which this machine lacks. Loaded into the game's process as a
// .NET startup hook (DOTNET_STARTUP_HOOKS=.../VirtualPad.dll), it attaches an SDL virtual game
// controller once the game has started SDL, and maps keys the game does not read itself to the
// controller: W A S D the left stick, J = A, K = B, U = X, I = Y, Q = left shoulder,
// E = right shoulder, Tab = Start, Backspace = Back. The game's own code is not changed for it.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

internal class StartupHook
{
    public static void Initialize()
    {
        new Thread(VirtualPad.MapKeys) { IsBackground = true, Name = "VirtualPad" }.Start();
    }
}

public static class VirtualPad
{
    // Button numbers in SDL's game controller order, which its virtual controllers follow.
    public const int A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LeftShoulder = 9, RightShoulder = 10;

    const uint InitGameController = 0x2000;
    const int GameControllerType = 1;

    delegate uint WasInitFn(uint flags);
    delegate int AttachVirtualFn(int type, int axes, int buttons, int hats);
    delegate IntPtr OpenFn(int deviceIndex);
    delegate int SetAxisFn(IntPtr joystick, int axis, short value);
    delegate int SetButtonFn(IntPtr joystick, int button, byte value);
    delegate IntPtr KeyboardStateFn(out int keys);

    static WasInitFn wasInit;
    static AttachVirtualFn attachVirtual;
    static OpenFn open;
    static SetAxisFn setAxis;
    static SetButtonFn setButton;
    static KeyboardStateFn keyboardState;
    static IntPtr joystick;

    static T Function<T>(IntPtr lib, string name)
    {
        return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(lib, name));
    }

    /// <summary>
    /// Waits until the game has started SDL's controller support, then plugs the pad in.
    /// </summary>
    public static void Attach()
    {
        if (joystick != IntPtr.Zero)
            return;

        // The same SDL library the game loads, so the pad appears in the game's own device list.
        string local = Path.Combine(AppContext.BaseDirectory, "runtimes", "linux-x64", "native", "libSDL2-2.0.so.0");
        IntPtr lib = NativeLibrary.Load(File.Exists(local) ? local : "libSDL2-2.0.so.0");
        wasInit = Function<WasInitFn>(lib, "SDL_WasInit");
        attachVirtual = Function<AttachVirtualFn>(lib, "SDL_JoystickAttachVirtual");
        open = Function<OpenFn>(lib, "SDL_JoystickOpen");
        setAxis = Function<SetAxisFn>(lib, "SDL_JoystickSetVirtualAxis");
        setButton = Function<SetButtonFn>(lib, "SDL_JoystickSetVirtualButton");
        keyboardState = Function<KeyboardStateFn>(lib, "SDL_GetKeyboardState");

        while ((wasInit(InitGameController) & InitGameController) == 0)
            Thread.Sleep(20);

        int index = attachVirtual(GameControllerType, 6, 15, 0);
        joystick = open(index);
    }

    public static void SetButton(int button, bool down)
    {
        setButton(joystick, button, (byte)(down ? 1 : 0));
    }

    /// <summary>Left stick, each axis from -1 to 1, up and right positive.</summary>
    public static void SetStick(float x, float y)
    {
        setAxis(joystick, 0, (short)(x * 32767));
        setAxis(joystick, 1, (short)(-y * 32767));
    }

    internal static void MapKeys()
    {
        Attach();

        // SDL scancodes of the mapped keys, and the button each one presses.
        int[,] buttons = { { 13, A }, { 14, B }, { 24, X }, { 12, Y }, { 20, LeftShoulder },
                           { 8, RightShoulder }, { 43, Start }, { 42, Back } };
        const int W = 26, Akey = 4, S = 22, D = 7;
        while (true)
        {
            int count;
            IntPtr keys = keyboardState(out count);
            Func<int, bool> down = code => Marshal.ReadByte(keys, code) != 0;

            for (int i = 0; i < buttons.GetLength(0); i++)
                SetButton(buttons[i, 1], down(buttons[i, 0]));
            SetStick((down(D) ? 1 : 0) - (down(Akey) ? 1 : 0), (down(W) ? 1 : 0) - (down(S) ? 1 : 0));

            Thread.Sleep(8);
        }
    }
}
