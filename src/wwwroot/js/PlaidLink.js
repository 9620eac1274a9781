// Opens Plaid Link (its script is loaded first, as window.Plaid) for a link token; resolves with
// the outcome as JSON text: { public_token, error, metadata }, error set when Link was left.
export function launch_link(linkToken) {
    return new Promise(resolve => {
        const handler = Plaid.create({
            token: linkToken,
            onSuccess: (public_token, metadata) => resolve(JSON.stringify({ public_token, error: null, metadata })),
            onExit: (error, metadata) => resolve(JSON.stringify({ public_token: null, error: error || { error_code: "EXITED" }, metadata }))
        });
        handler.open();
    });
}
